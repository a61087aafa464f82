/*
 * Code-behind for CharacterView that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Character;

public partial class CharacterView : UserControl
{
    public CharacterView()
    {
        InitializeComponent();
    }
}

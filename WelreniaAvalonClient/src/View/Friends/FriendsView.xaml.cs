/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Friends
{
    public partial class FriendsView : UserControl
    {
        public FriendsView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that takes the view model from the DataContext set during InitializeComponent and
 * gives that model a back-reference to this view.
 */
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Airspace;

/// <summary>
/// Interaction logic for ChatRadioView.xaml
/// </summary>
/// 
public partial class ChatRadioView : UserControl
{
    public ChatRadioViewModel Model { get; set; }

    public ChatRadioView()
    {
        InitializeComponent();
        Model = DataContext as ChatRadioViewModel;
        Model.View = this;
    }
}

using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Arena;

/// <summary>
/// Interaction logic for RoundCompleteView.xaml
/// </summary>
public partial class RoundCompleteView : UserControl
{
    public RoundCompleteViewModel Model { get; }

    public RoundCompleteView()
    {
        InitializeComponent();
        // The view model is auto-wired while InitializeComponent runs.
        Model = DataContext as RoundCompleteViewModel;
    }
}

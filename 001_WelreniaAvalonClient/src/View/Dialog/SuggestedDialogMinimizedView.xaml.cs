using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Dialog;

public partial class SuggestedDialogMinimizedView : UserControl
{
    /// <summary>
    /// Read once from DataContext in the constructor. It is null unless XAML set it.
    /// </summary>
    public SuggestedDialogMinimizedViewModel Model { get; }

    public SuggestedDialogMinimizedView()
    {
        InitializeComponent();
        Model = DataContext as SuggestedDialogMinimizedViewModel;
    }
}

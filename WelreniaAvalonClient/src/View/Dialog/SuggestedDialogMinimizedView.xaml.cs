using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Dialog;

/// <summary>
/// A multi view: the suggestion dialog resolves one for its content and one for its minimized
/// content, and an element can have only one parent.
/// </summary>
public partial class SuggestedDialogMinimizedView : UserControl, IMultiView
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

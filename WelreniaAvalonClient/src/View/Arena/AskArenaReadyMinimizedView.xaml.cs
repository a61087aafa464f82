/*
 * Minimized arena-ready view whose Model is taken from the DataContext after InitializeComponent,
 * or is null if the DataContext is of another type.
 */
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Arena;

public partial class AskArenaReadyMinimizedView : UserControl, IMultiView
{
    public AskArenaReadyMinimizedViewModel Model { get; }

    public AskArenaReadyMinimizedView()
    {
        InitializeComponent();
        Model = DataContext as AskArenaReadyMinimizedViewModel;
    }
}

// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.Dialogs.BaseMetroDialog): written
// from this client's callers.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MahApps.Metro.Controls.Dialogs;

/// <summary>
/// Content shown in a MetroWindow's dialog layer by DialogManager / DialogCoordinator.
/// </summary>
public abstract class BaseMetroDialog : ContentControl
{
    private TaskCompletionSource<object> _closed = new TaskCompletionSource<object>();

    internal bool IsShown { get; private set; }

    /// <summary>
    /// Completes once the dialog is out of the visual tree; at once if it is not loaded.
    /// </summary>
    public Task WaitUntilUnloadedAsync()
    {
        var unloaded = new TaskCompletionSource<object>();
        if (!IsLoaded)
        {
            unloaded.SetResult(null);
            return unloaded.Task;
        }

        RoutedEventHandler handler = null;
        handler = (sender, e) =>
        {
            Unloaded -= handler;
            unloaded.TrySetResult(null);
        };
        Unloaded += handler;
        return unloaded.Task;
    }

    /// <summary>
    /// Completes when the dialog is closed (removed from its window). A dialog that is not shown
    /// is closed already: the task then completes once the dispatcher has run its pending input,
    /// render and background work, so callers waiting in a loop do not block the UI thread.
    /// </summary>
    public Task WaitForCloseAsync()
    {
        if (IsShown)
        {
            return _closed.Task;
        }

        return Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Background).Task;
    }

    internal void OnShown()
    {
        IsShown = true;
    }

    internal void OnClosed()
    {
        IsShown = false;
        var closed = _closed;
        _closed = new TaskCompletionSource<object>();
        closed.SetResult(null);
    }
}

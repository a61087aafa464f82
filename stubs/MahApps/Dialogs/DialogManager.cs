// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.Dialogs.DialogManager): written from
// this client's callers.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs;

public static class DialogManager
{
    /// <summary>
    /// Adds the dialog to the window's dialog layer (dimming the window) and completes once the
    /// dialog is loaded, or at once when the window itself is not loaded.
    /// </summary>
    public static Task ShowMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog, MetroDialogSettings settings = null)
    {
        var shown = new TaskCompletionSource<object>();
        if (window.IsLoaded)
        {
            RoutedEventHandler handler = null;
            handler = (sender, e) =>
            {
                dialog.Loaded -= handler;
                shown.TrySetResult(null);
            };
            dialog.Loaded += handler;
        }
        else
        {
            shown.SetResult(null);
        }

        dialog.OnShown();
        window.AddDialog(dialog);
        return shown.Task;
    }

    /// <summary>
    /// Removes the dialog from the window; the overlay goes once no dialog is left.
    /// </summary>
    public static Task HideMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog, MetroDialogSettings settings = null)
    {
        window.RemoveDialog(dialog);
        dialog.OnClosed();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The dialog shown last in the window if it is a TDialog, else null.
    /// </summary>
    public static Task<TDialog> GetCurrentDialogAsync<TDialog>(this MetroWindow window)
        where TDialog : BaseMetroDialog
    {
        return Task.FromResult(window.CurrentDialog as TDialog);
    }
}

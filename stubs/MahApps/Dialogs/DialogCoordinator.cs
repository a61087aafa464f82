// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.Dialogs.DialogCoordinator): written
// from this client's callers.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs;

/// <summary>
/// Finds the MetroWindow for a context (a view model): the window whose DataContext it is, or
/// the window that shows an element whose DataContext it is.
/// </summary>
public class DialogCoordinator : IDialogCoordinator
{
    public static readonly IDialogCoordinator Instance = new DialogCoordinator();

    /// <summary>
    /// Shows a message dialog in the context's window and returns the button the user picked.
    /// </summary>
    public async Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
        MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
    {
        var window = FindWindow(context);
        var dialog = new MessageDialog(title, message, style);
        await window.ShowMetroDialogAsync(dialog, settings);
        var result = await dialog.Result;
        await window.HideMetroDialogAsync(dialog, settings);
        return result;
    }

    /// <summary>
    /// Hides the dialog from the window that shows it, else from the context's window.
    /// </summary>
    public Task HideMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null)
    {
        var window = Application.Current.Windows.OfType<MetroWindow>().FirstOrDefault(w => w.HostsDialog(dialog))
            ?? FindWindow(context);
        return window.HideMetroDialogAsync(dialog, settings);
    }

    private static MetroWindow FindWindow(object context)
    {
        var windows = Application.Current.Windows.OfType<MetroWindow>().ToList();
        var window = windows.FirstOrDefault(w => Equals(w.DataContext, context))
            ?? windows.FirstOrDefault(w => w.FindChildren<FrameworkElement>(true).Any(e => Equals(e.DataContext, context)));
        return window ?? throw new InvalidOperationException("No MetroWindow shows the given context.");
    }
}

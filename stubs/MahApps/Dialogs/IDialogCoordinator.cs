// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.Dialogs.IDialogCoordinator): written
// from this client's callers.
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs;

/// <summary>
/// Shows and hides dialogs for a view model (the context) in the window that displays it.
/// </summary>
public interface IDialogCoordinator
{
    Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
        MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);

    Task HideMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null);
}

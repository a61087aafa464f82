// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.Dialogs.MessageDialogResult):
// written from this client's callers.
namespace MahApps.Metro.Controls.Dialogs;

public enum MessageDialogResult
{
    Canceled = -1,
    Negative = 0,
    Affirmative = 1
}

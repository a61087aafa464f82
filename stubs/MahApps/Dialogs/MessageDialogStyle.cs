// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.Dialogs.MessageDialogStyle):
// written from this client's callers.
namespace MahApps.Metro.Controls.Dialogs;

/// <summary>
/// Which buttons a message dialog shows: OK, or OK and Cancel.
/// </summary>
public enum MessageDialogStyle
{
    Affirmative,
    AffirmativeAndNegative
}

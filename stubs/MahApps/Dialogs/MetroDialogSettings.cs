// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.Dialogs.MetroDialogSettings):
// written from this client's callers.
namespace MahApps.Metro.Controls.Dialogs;

/// <summary>
/// Options for showing a dialog; the client uses the defaults only.
/// </summary>
public class MetroDialogSettings
{
}

// Stand-in for the Prism library (Prism.Services.Dialogs.ButtonResult): written from this client's
// callers.
namespace Prism.Services.Dialogs;

public enum ButtonResult
{
    OK,
    Yes,
    No
}

// Stand-in for the Prism library (Prism.Services.Dialogs.IDialogResult): written from this client's
// callers.
namespace Prism.Services.Dialogs;

public interface IDialogResult
{
    ButtonResult Result { get; }
}

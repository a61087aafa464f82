// Stand-in for the Prism library (Prism.Services.Dialogs.DialogResult): written from this client's
// callers.
namespace Prism.Services.Dialogs;

public class DialogResult : IDialogResult
{
    public DialogResult(ButtonResult result)
    {
        Result = result;
    }

    public ButtonResult Result { get; }
}

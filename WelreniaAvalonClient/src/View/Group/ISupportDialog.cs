/*
 * Requires implementers to expose a settable modal dialog view property.
 */
namespace Welrenia.Avalon.Client.View.Group;

public interface ISupportDialog
{
    Dialog.ModalDialogView ModalDialogView { get; set; }
}

/*
 * Code-behind for a MahApps metro dialog. The markup must set its DataContext to a
 * ModalDialogViewModel; otherwise setting Model.View throws.
 */
using MahApps.Metro.Controls.Dialogs;

namespace Welrenia.Avalon.Client.View.Dialog
{
    /// <summary>
    ///     Interaction logic for ModalDialogView.xaml
    /// </summary>
    public partial class ModalDialogView : BaseMetroDialog
    {
        public ModalDialogView()
        {
            InitializeComponent();

            Model = DataContext as ModalDialogViewModel;
            Model.View = this;
        }

        public ModalDialogViewModel Model { get; set; }
    }
}

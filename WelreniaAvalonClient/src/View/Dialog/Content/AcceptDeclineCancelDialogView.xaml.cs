/*
 * Code-behind for the accept, decline and cancel dialog markup; the constructor only loads the
 * XAML.
 */
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Dialog.Content
{
    /// <summary>
    ///     Interaction logic for AcceptDeclineCancelDialogView.xaml
    /// </summary>
    public partial class AcceptDeclineCancelDialogView 
    {
        public AcceptDeclineCancelDialogView()
        {
            InitializeComponent();
        }
    }
}

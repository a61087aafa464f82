/*
 * Keeps a hosted scroll area pinned to its end: every scroll change, whether from new content or
 * from the user, snaps the viewer back to the bottom.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Welrenia.Avalon.Client.View.Airspace
{
    public partial class UnclickableAirspace : AirspaceControl
    {
        public UnclickableAirspace()
        {
            InitializeComponent();
        }

        private void AirspaceHost_OnKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void ScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                scrollViewer.ScrollToBottom();
            }
        }
    }
}

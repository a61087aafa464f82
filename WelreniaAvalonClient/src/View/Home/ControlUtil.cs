/*
 * Extension helpers for WPF views: one sets the render mode of the window that hosts an element,
 * the other refreshes a collection view on the thread that owns it.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;

namespace Welrenia.Avalon.Client.View.Home
{
    public static class ControlUtil
    {
        public static void SetRenderMode(this FrameworkElement ele, RenderMode renderMode)
        {
            try
            {
                // An element that is not connected to a window, or is hosted in something other
                // than an HwndSource, has no composition target, so the call does nothing.
                if (!(PresentationSource.FromVisual(ele) is HwndSource hwndSource))
                    return;

                var helper = hwndSource.CompositionTarget;
                // -if helper null
                if (helper == null)
                    return;

                // The mode is written only when it differs, and any exception here is swallowed so
                // a failed switch never reaches the caller.
                if (helper.RenderMode != renderMode) helper.RenderMode = renderMode;
            }
            catch (System.Exception e)
            {
                // -ignore
            }
        }

        public static Task RefreshView(this CollectionViewSource viewSource,
            [System.Runtime.CompilerServices.CallerMemberName]
            string caller = null)
        {
            System.Console.WriteLine($"RefreshView {caller}");
            if (viewSource != null && viewSource.Dispatcher.Thread == Thread.CurrentThread)
            {
                viewSource?.View?.Refresh();
            }

            // Dispatcher.Invoke blocks until the refresh has run on the owning thread, so the
            // returned task is already completed when the caller awaits it.
            viewSource?.Dispatcher?.Invoke(() => { viewSource?.View?.Refresh(); });
            return Task.CompletedTask;
        }
    }
}

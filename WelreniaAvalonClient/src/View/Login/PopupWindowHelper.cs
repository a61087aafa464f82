/*
 * Turns a WebView2 new-window request into a separate WPF window that hosts its own WebView2 at
 * the requested URI. The window is sized, placed and titled from the request's window features and
 * source frame. It takes a deferral, shows the window, waits briefly, sets up the web environment,
 * then completes the deferral and returns the window and view. Any exception in that sequence
 * makes it return null.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using WebViewUtil = Welrenia.Avalon.Client.Util.WebUtil;

namespace Welrenia.Avalon.Client.View.Login;

public static class PopupWindowHelper
{
    public static async Task<CreatePopupWindowResult> GeneratePopupWindow(CoreWebView2          core,
                                                                     CoreWebView2NewWindowRequestedEventArgs e)
    {
        try
        {
            // The deferral keeps the request pending while the popup is built. It is completed
            // after the environment setup step.
            var      deferral          = e.GetDeferral();
            var      frameInfo         = e.OriginalSourceFrameInfo;
            var      windowFeatures    = e.WindowFeatures;
            var popupWindow = new Window()
            {
                Width  = windowFeatures.Width,
                Height = windowFeatures.Height,
                Left   = windowFeatures.Left,
                Top    = windowFeatures.Top,
                Title  = frameInfo.Name,
            };
            var historyWebView = new global::Microsoft.Web.WebView2.Wpf.WebView2
            {
                Source = new Uri(e.Uri),
            };
            popupWindow.Content = historyWebView;
            // On close, it stops the popup view and runs popup.close() in the opener's page. Each
            // step has its own try, so a failure in the first does not prevent the second. The
            // script's result is not awaited.
            popupWindow.Closed += (sender, eventArgs) =>
            {
                try
                {
                    historyWebView.Stop();
                }
                catch (Exception) { }
                try
                {
                    core.ExecuteScriptAsync($"popup.close();");
                }   catch (Exception) { }                                                                                    
            };
            popupWindow.Show();
            // Waits 300 ms after Show before setting up the environment. Errors from that setup
            // are ignored, and the deferral is still completed.
            await Task.Delay(300);
            try
            {
                await WebViewUtil.TryCreateWebEnvironment(historyWebView);
            }
            catch (Exception)
            {
            }
            deferral.Complete();
            
            
            return new CreatePopupWindowResult()
            {
                WebView2 = historyWebView,
                Window = popupWindow,
            };
        }
        catch (Exception)
        {
            // Callers receive null whenever building the popup threw.
            return null;
        }
    }
}

/*
 * Extension that gives a WPF WebView2 control its core browser. It uses an environment whose user
 * data folder sits under the app data folder and which allows media to autoplay without a user
 * gesture. Controls that already have a core are skipped, other IWebView2 types are ignored, and
 * failures are logged as warnings.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Welrenia.Avalon.Client.Config;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Welrenia.Avalon.Client.Util;

public static class WebUtil
{
    private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase
        .GetCurrentMethod().DeclaringType);

    public static async Task TryCreateWebEnvironment(this IWebView2 browser)
    {
        try
        {
            if (browser is WebView2 webView2)
            {
                // Returns early once the control is initialized and already has its CoreWebView2.
                if (webView2.IsInitialized && webView2.CoreWebView2 != null)
                    return;

                var userDataFolder = Path.Combine(ConfigManager.Instance.AppDataFolder, "Welrenia", "WebView");
                // Invoke runs the async lambda on the control's dispatcher thread and returns its
                // Task, which is then awaited.
                await webView2.Dispatcher.Invoke(async () =>
                {
                    CoreWebView2EnvironmentOptions options = new("--autoplay-policy=no-user-gesture-required");
                    var env = await CoreWebView2Environment.CreateAsync(userDataFolder: userDataFolder,
                        options: options);
                    await browser.EnsureCoreWebView2Async(env);
                });
            }
        }
        catch (Exception e)
        {
            Log.Warn(e);
        }
    }
}

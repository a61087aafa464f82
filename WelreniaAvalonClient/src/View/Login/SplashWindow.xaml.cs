/*
 * Plays a splash video in a WebView2 control and closes the window after 16 seconds or on a left
 * mouse click. The _closed flag, set by the Closed event, is checked after the awaits that set up
 * the browser, so setup stops if the window was closed in the meantime.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Welrenia.Avalon.Client.Util;
using Welrenia.Avalon.Client.View.Character;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Win32;

namespace Welrenia.Avalon.Client.View.Login;

/// <summary>
///     Interaction logic for SplashWindow.xaml
/// </summary>
public partial class SplashWindow : MetroWindow
{
    private bool _closed;

    public SplashWindow()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        Closed += (_, _) => _closed = true;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {

        if (IsVisible)
        {

            // This Chromium flag lets the video start playing with sound without a user gesture,
            // which matters because IsMuted is set to false below.
            var options = new CoreWebView2EnvironmentOptions("--autoplay-policy=no-user-gesture-required");
            var env     = await CoreWebView2Environment.CreateAsync(null, null, options);
            if (_closed) return;
            try
            {
                await Browser.EnsureCoreWebView2Async(env);
            }
            catch (Exception) when (_closed)
            {
                return;
            }
            if (_closed) return;
            var exe = new FileInfo(Assembly.GetEntryAssembly().Location);

            string videoUrl = "http://appresources/splash.mp4";
            
            // Maps the host name "appresources" to the Resource folder next to the entry
            // executable, so videoUrl resolves to Resource/splash.mp4 in that folder.
            Browser.CoreWebView2.SetVirtualHostNameToFolderMapping(
                                                                   "appresources",
                                                                   $"{exe.Directory}/Resource/",
                                                                   CoreWebView2HostResourceAccessKind.Allow
                                                                  );
            var html = $@"
<!DOCTYPE html>
<html>
<body style='margin:0'>
<video autoplay playsinline>
        <source src=""{videoUrl}"" type=""video/mp4"">
</video>
</body>
</html>
";
            Browser.CoreWebView2.IsMuted = false;
            Browser.CoreWebView2.NavigateToString(html);
            
            // The 16-second close runs even if a click already closed the window; _closed is not
            // checked here. Exceptions from Close are caught and ignored.
            await Task.Delay(16000);
            ThreadUtil.InvokeIfNecessary(() =>
            {
                try
                {
                    Close();

                }
                catch (Exception)
                {
                }

            });

        }



    }

    /// <summary>
    /// A left mouse button release closes the splash at once, without waiting for the timer.
    /// </summary>
    private void SplashWindow_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        Close();
    }
}

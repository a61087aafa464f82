/*
 * Shows a muted, looping video in a WebView2 while a match is searched for. Each load or
 * visibility change calls LoadBrowser, which does nothing while hidden and otherwise builds an
 * inline HTML page and navigates to it. The video comes from the Resource folder beside the entry
 * assembly, served through a virtual host name.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Client.Util;
using log4net;
using Microsoft.Web.WebView2.Core;

namespace Welrenia.Avalon.Client.View.Arena;

public partial class FindingMatchView : UserControl {
    private readonly ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod()
                                                                        .DeclaringType);

    public FindingMatchView() {
        InitializeComponent();
    }
    
    private async Task LoadBrowser() {
        if (IsVisible == false) {
            return;
        }

        // Awaited first, because the CoreWebView2 calls below need Browser's web environment in
        // place.
        await WebUtil.TryCreateWebEnvironment(Browser);
        
        var current = new FileInfo(Assembly.GetEntryAssembly()
                                           .Location);
        var mapping = "appresources";
        // The host in this URL must equal mapping, because SetVirtualHostNameToFolderMapping
        // resolves it to glow.mp4 in the Resource folder.
        var videoPath = $"http://" + mapping + "/glow.mp4";
        // The CSS brightens the video and hides scrollbars in each engine. Autoplay needs muted,
        // which IsMuted also enforces at the browser level.
        var html = $$"""

                   <!DOCTYPE html>
                   <html>
                   <style>
                   video {
                       filter: brightness(2) contrast(1) saturate(1);
                     }

                   body::-webkit-scrollbar {
                     display: none;
                   }

                   body {
                     -ms-overflow-style: none;  
                     /* For Firefox */
                     scrollbar-width: none;  
                   }
                   </style>
                   <body style='margin:0'>
                   <video autoplay muted loop playsinline>
                           <source src="{{videoPath}}" type="video/mp4">
                   </video>
                   </body>
                   </html>

                   """;
        Browser.CoreWebView2.SetVirtualHostNameToFolderMapping(mapping, $"{current.Directory}/Resource/", CoreWebView2HostResourceAccessKind.Allow);        
        Browser.CoreWebView2.IsMuted = true;
        Browser.CoreWebView2.NavigateToString(html);
    }
    private async void FindingMatchView_OnLoaded(object sender, RoutedEventArgs e) {
        await LoadBrowser();
    }

    /// <summary>
    /// Becoming visible reloads the page and restarts the video. Becoming hidden returns early in
    /// LoadBrowser.
    /// </summary>
    private async void FindingMatchView_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
        await LoadBrowser();
    }
}

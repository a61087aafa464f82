/*
 * Pairs a popup Window with the WebView2 control it hosts.
 */
using Microsoft.Web.WebView2.Wpf;
using System.Windows;

namespace Welrenia.Avalon.Client.View.Login
{
    public class CreatePopupWindowResult
    {
        public WebView2 WebView2;
        public Window Window;
    }
}

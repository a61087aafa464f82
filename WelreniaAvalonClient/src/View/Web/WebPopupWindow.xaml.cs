/*
 * Code-behind for a draggable MahApps window that hosts a WebView2 and uses the view model found
 * in its DataContext. The constructor links the model to the window; the first Loaded event hands
 * the control to the model and, once core initialization succeeds, adds a restyling script on
 * every DOMContentLoaded. A shorter script runs after each completed navigation, and exceptions
 * thrown while starting either script are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using Microsoft.Web.WebView2.Wpf;

namespace Welrenia.Avalon.Client.View.Web
{
    public partial class WebPopupWindow : MetroWindow
    {
        /// <summary>
        /// Needs the XAML to supply a WebPopupWindowViewModel as DataContext; assigning View also
        /// subscribes the model to the control's SourceChanged.
        /// </summary>
        public WebPopupWindow()
        {
            InitializeComponent();
            this.Model = this.DataContext as WebPopupWindowViewModel;
            this.Model.View=this;
        }

        public WebPopupWindowViewModel Model { get; set; }
        /// <summary>
        /// Builds a style element holding the scroll bar rules, appends it to the page head and
        /// makes the body background transparent.
        /// </summary>
        private readonly string _script = "var css='::-webkit-scrollbar {  width: 10px;  height: 10px;}::-webkit-scrollbar-thumb {  background: rgba(90, 90, 90);}::-webkit-scrollbar-track {  background: rgba(0, 0, 0, 0.2);}';var head = document.head || document.getElementsByTagName('head')[0]; var style = document.createElement('style'); style.type = 'text/css'; if (style.styleSheet){ style.styleSheet.cssText = css} else { style.appendChild(document.createTextNode(css)); head.appendChild(style); document.body.style.background = 'transparent';}";
        private void WebView2_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Only a load with no stored control wires things up, so repeated Loaded events add no
            // duplicate initialization handlers.
            if (this.Model?.WebView == null)
            {
                this.Model.WebView=sender as WebView2;
                if (Model?.WebView != null)
                {
                    Model.WebView.CoreWebView2InitializationCompleted += (b, args) =>
                    {
                        try
                        {
                            if (args.IsSuccess && Model.WebView.CoreWebView2 != null)
                            {
                                Model.WebView.CoreWebView2.DOMContentLoaded += (s, a) =>
                                {

                                    // Adds the scroll bar rules, hides body overflow and hides the
                                    // elements matching the two class selectors; the returned task
                                    // isn't awaited, so script failures never reach the catch.
                                    Model.WebView.ExecuteScriptAsync("var style=document.createElement('style');style.type='text/css';style.innerHTML='::-webkit-scrollbar{ width:10px; height:10px;}::-webkit-scrollbar-thumb {background: rgba(90, 90, 90);}::-webkit-scrollbar-track {  background: rgba(0, 0, 0, 0.2);}';document.getElementsByTagName('body')[0].appendChild(style);document.querySelector('body').style.overflow='hidden';document.querySelector('.layout-content').style.display='none';document.querySelector('.notion-topbar').style.display='none';");
                                };
                            }
                        }
                        catch (Exception) {}
                    };
                }
            }
        }

        private void WebView2_OnFrameLoadEnd(object sender,Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            try
            {
                // Restyles the scroll bars and clears the page background of each loaded page.
                WebView2.ExecuteScriptAsync(_script);
            }
            catch (Exception) {}
        }

        private void WebPopupWindow_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, hence the check; one click starts a drag and a
            // double click toggles between maximized and normal.
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                if (e.ClickCount == 1)
                    DragMove();
                else if (e.ClickCount == 2)
                    WindowState = WindowState == WindowState.Maximized
                        ? WindowState.Normal
                        : WindowState.Maximized;
            }
        }
    }
}

/*
 * Drives the web popup window: it holds the address to show, derives whether the viewer is visible
 * and whether history navigation is possible, and exposes commands that navigate, move through
 * history, reload, clear, open the address externally and close. The window's constructor assigns
 * View, which hooks the control's SourceChanged so the history flags stay current; the window's
 * first Loaded event assigns WebView. Commands read the typed text from the view's NavigationText
 * and act on its WebView2 directly, so View must be set first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.Commands;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;

namespace Welrenia.Avalon.Client.View.Web
{
    public class WebPopupWindowViewModel : INotifyPropertyChanged
    {
        private DelegateCommand _clearWebAddressCommand;
        private DelegateCommand _closeWindowCommand;
        private DelegateCommand _navigateWebRequestCommand;
        private DelegateCommand _openLinkExternalCommand;
        private DelegateCommand _refreshWebCommand;
        private WebPopupWindow _view;
        private Uri _webAddressUri;
        private DelegateCommand _webBackButtonCommand;
        private DelegateCommand _webForwardButtonCommand;
        private WebView2 _webView;

        /// <summary>
        /// Reads the control's live history state, falling back to false when there is no view or
        /// control; the View setter and the SourceChanged handler re-raise it, since nothing else
        /// notifies.
        /// </summary>
        public bool CanWebGoBack => this.View?.WebView2?.CanGoBack ?? default;

        public bool CanWebGoForward => this.View?.WebView2?.CanGoForward ?? default;

        /// <summary>
        /// Each command is built on first read and cached in its field, so bindings always get the
        /// same instance; its lambda awaits the matching Cmd method.
        /// </summary>
        public DelegateCommand ClearWebAddressCommand => _clearWebAddressCommand
                                                         ?? (_clearWebAddressCommand = new DelegateCommand(
                                                             async () =>
                                                             {
                                                                 await CmdClearWebAddressCommand();
                                                             }));

        public DelegateCommand CloseWindowCommand => _closeWindowCommand
                                                     ?? (_closeWindowCommand = new DelegateCommand(async () => { await CmdCloseWindowCommand(); }));

        /// <summary>
        /// False for a null or blank address and for exactly about:blank, compared case-sensitively
        /// on OriginalString; any other address shows the viewer, and clearing to about:blank hides
        /// it.
        /// </summary>
        public bool IsWebViewerVisible
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.WebAddressUri?.ToString()))
                    return !string.Equals(this.WebAddressUri?.OriginalString, "about:blank", StringComparison.InvariantCulture);
                return false;
            }
        }

        public DelegateCommand NavigateWebRequestCommand => _navigateWebRequestCommand
                                                            ?? (_navigateWebRequestCommand = new DelegateCommand(
                                                                async () =>
                                                                {
                                                                    await CmdNavigateWebRequestCommand();
                                                                }));

        public DelegateCommand OpenLinkExternalCommand => _openLinkExternalCommand
                                                          ?? (_openLinkExternalCommand =
                                                              new DelegateCommand(async () => { await CmdOpenLinkExternalCommand(); }));

        public DelegateCommand RefreshWebCommand => _refreshWebCommand
                                                    ?? (_refreshWebCommand = new DelegateCommand(async () => { await CmdRefreshWebCommand(); }));

        public WebPopupWindow View
        {
            get => this._view;
            set
            {
                // Unsubscribes the old window's control before subscribing the new one so one view
                // model never listens to two controls; the two history flags are re-raised because
                // they read through View.
                if (Equals(value, this._view)) return;
                if(this._view != null)
                    this._view.WebView2.SourceChanged -=  this.WebView2OnSourceChanged;
                
                this._view = value;
                if(this._view != null)
                    this._view.WebView2.SourceChanged +=  this.WebView2OnSourceChanged;

                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(this.CanWebGoBack));
                this.OnPropertyChanged(nameof(this.CanWebGoForward));
            }
        }

        public Uri WebAddressUri
        {
            get => this._webAddressUri;
            set
            {
                if (Equals(value, this._webAddressUri)) return;
                this._webAddressUri = value;
                this.OnPropertyChanged();
                // IsWebViewerVisible is derived from this address, so it must be re-announced with
                // it.
                this.OnPropertyChanged(nameof(this.IsWebViewerVisible));
            }
        }

        public DelegateCommand WebBackButtonCommand => _webBackButtonCommand
                                                       ?? (_webBackButtonCommand = new DelegateCommand(async () => { await CmdWebBackButtonCommand(); }));

        public DelegateCommand WebForwardButtonCommand => _webForwardButtonCommand
                                                          ?? (_webForwardButtonCommand =
                                                              new DelegateCommand(async () => { await CmdWebForwardButtonCommand(); }));

        /// <summary>
        /// Filled by the window's first Loaded event; the setter ignores the same instance.
        /// </summary>
        public WebView2 WebView
        {
            get
            {
                    return this._webView;
            }
            set
            {
                if (Equals(value, this._webView)) return;
                this._webView = value;
                this.OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public async Task CmdNavigateWebRequestCommand()
        {
            try
            {
                // Removes any width cap and margin first. CreateHttp throws for text that isn't an
                // absolute http or https address, such as a bare host name, and the catch then
                // leaves WebAddressUri unchanged.
                this.View.WebView2.MaxWidth = double.PositiveInfinity;
                this.View.WebView2.Margin = new(0, 0, 0, 0);
                this.WebAddressUri = WebRequest.CreateHttp(this.View.NavigationText.Text)?.RequestUri;
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Like the back and reload commands, this acts on CoreWebView2 at once without awaiting
        /// anything, so it needs the control's core initialized.
        /// </summary>
        public async Task CmdWebForwardButtonCommand()
        {
            this.View.WebView2.CoreWebView2.GoForward();
        }

        public async Task CmdWebBackButtonCommand()
        {
            this.View.WebView2.CoreWebView2.GoBack();
        }

        public async Task CmdRefreshWebCommand()
        {
            this.View.WebView2.CoreWebView2.Reload();
        }

        public async Task CmdCloseWindowCommand()
        {
            try
            {
                this.WebAddressUri = WebRequest.CreateHttp("about:blank")?.RequestUri;
            }
            catch (Exception e)
            {
            }

            // Close sits outside the try, so it runs whatever happens to the address.
            this.View.Close();
        }

        public async Task CmdClearWebAddressCommand()
        {
            try
            {
                // Setting about:blank makes IsWebViewerVisible false.
                this.WebAddressUri = new Uri("about:blank");
            }
            catch (Exception e)
            {
            }
        }

        public async Task CmdOpenLinkExternalCommand()
        {
            try
            {
                // Accepts only absolute http or https links; null text becomes empty and fails
                // TryCreate. UseShellExecute hands the address to the system's default handler.
                if (Uri.TryCreate(this.View.NavigationText.Text ?? "", UriKind.Absolute, out var link)
                    && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                    Process.Start(new ProcessStartInfo(link.AbsoluteUri) { UseShellExecute = true, Verb = "open" });
            }
            catch (Exception ex)
            {
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        private void WebView2OnSourceChanged(object sender,CoreWebView2SourceChangedEventArgs coreWebView2SourceChangedEventArgs)
        {
            // Each source change can alter the history, so both flags are re-announced.
            this.OnPropertyChanged(nameof(this.CanWebGoForward));
            this.OnPropertyChanged(nameof(this.CanWebGoBack));
        }
    }
}

/*
 * Code-behind for the main control. It links its view model to the view, keeps a popout web-video
 * canvas in proportion as the control resizes, and stretches that canvas over the whole control
 * while the embedded WebView2 page shows a fullscreen element. It also passes keyboard input from
 * airspace-hosted content on to the game view or the main window, and hands player messages from
 * the page to the replay service. The constructor subscribes to size changes and to airspace
 * initialization, and only that initialization creates the web environment and subscribes to
 * fullscreen changes. _previousPopoutSize is written by the fullscreen handler and rescaled by
 * TryUpdateSize, so a restore after a resize fits the new size.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Util;
using Welrenia.Avalon.Client.View.Home.Flyout;
using Welrenia.Avalon.Client.View.Home;
using MahApps.Metro.Controls;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Control = System.Windows.Controls.Control;
namespace Welrenia.Avalon.Client
{
    /// <summary>
    /// JSON message posted by the popout page. Only Type is checked in this class, and the whole
    /// object is passed to the replay service. MatchId and NewTime stay null when the message
    /// leaves them out.
    /// </summary>
    public class PlyrEventMessage
    {
        public string Type { get; set; } = string.Empty;
        public string Action { get; set; } = string.Empty;
        public int? MatchId { get; set; }
        public string MatchUrl { get; set; } = string.Empty;
        public double? NewTime { get; set; }
    }

    public partial class MainControl
    {
        /// <summary>
        /// Left, top, width and height of the popout canvas, saved on entering fullscreen and put
        /// back on leaving it.
        /// </summary>
        private (int, int, int, int) _previousPopoutSize;
        public bool IsLoginComplete { get; set; }
        /// <summary>
        /// The change callback copies each new MainWindow into the view model.
        /// </summary>
        public static readonly DependencyProperty MainWindowProperty = DependencyProperty.Register(nameof(MainWindow), typeof(MainWindow), typeof(MainControl), new PropertyMetadata(default(MainWindow), MainWindowPropertyChangedCallback));

        public MainWindow MainWindow
        {
            get => (MainWindow)GetValue(MainWindowProperty);
            set => SetValue(MainWindowProperty, value);
        }

        public MainControlViewModel Model { get; }

        public MainControl()
        {
            InitializeComponent();
            // Model comes from the DataContext set in markup. If that is not a
            // MainControlViewModel, Model stays null and the view is not attached to it.
            Model = DataContext as MainControlViewModel;
            if (Model != null)
            {
                Model.View = this;
            }
            // Removing before adding keeps the handler from being attached twice.
            SizeChanged -= MainControl_OnSizeChanged;
            SizeChanged += MainControl_OnSizeChanged;
            AirspaceVisualComponent.AirspaceInitialized += AirspaceVisualComponentOnAirspaceInitialized;
        }

        private static void MainWindowPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mainControl = d as MainControl;
            if (mainControl != null)
            {
                mainControl.Model.MainWindow = mainControl.MainWindow;
            }
        }

        /// <summary>
        /// Moves the popout by the ratio of the new size to the previous size and rescales the
        /// saved fullscreen-restore rectangle by the same ratios.
        /// </summary>
        public void TryUpdateSize(SizeChangedEventArgs e)
        {
            try
            {
                // The first layout pass has no previous size to scale from.
                if (e.PreviousSize.IsEmpty)
                {
                    return;
                }
                var newWidth = this.ActualWidth;
                var newHeight = this.ActualHeight;
                
                var widthRatio = newWidth / e.PreviousSize.Width;
                var heightRatio = newHeight / e.PreviousSize.Height;

                // A previous width or height of zero gives an infinite ratio, so scaling is
                // skipped.
                if (heightRatio == double.PositiveInfinity
                    || widthRatio == double.PositiveInfinity)
                {
                    return;
                }

                var actualWidth = Math.Max(PopoutControlCanvasComponent.ActualWidth, PopoutControlCanvasComponent.Width);
                var actualHeight = Math.Max(PopoutControlCanvasComponent.ActualHeight, PopoutControlCanvasComponent.Height);

                // Adding the height growth to the scaled top scales the popout's bottom edge
                // rather than its top. For example, top 100 with height 200 gives a bottom at 300;
                // at ratio 1.5 the new top is 150 + 100 = 250, so the bottom is 450, which is 300
                // × 1.5.
                var height = (actualHeight * heightRatio) - actualHeight;
                var top = Canvas.GetTop(PopoutControlCanvasComponent);
                var left = Canvas.GetLeft(PopoutControlCanvasComponent);
                Canvas.SetLeft(PopoutControlCanvasComponent, left * widthRatio);
                Canvas.SetTop(PopoutControlCanvasComponent, (top * heightRatio) + height);
                var previousPopoutSize = this._previousPopoutSize;
                // The casts truncate. For example, a saved (100, 100, 400, 200) at ratio 1.5
                // becomes (150, 150, 600, 300).
                this._previousPopoutSize = ((int)(previousPopoutSize.Item1 * widthRatio), 
                    (int)(previousPopoutSize.Item2 * heightRatio),
                    (int)(previousPopoutSize.Item3 * widthRatio),
                    (int)(previousPopoutSize.Item4 * heightRatio));
                UpdateThumb(actualWidth, actualHeight);
            }
            catch (Exception)
            {
                
            }

        }

        private void UpdateThumb(double actualWidth, double actualHeight)
        {
        }

        /// <summary>
        /// Runs only while the popout is visible. On entering fullscreen it saves the canvas
        /// rectangle and fills the control; on leaving it restores the saved rectangle.
        /// </summary>
        private void CoreWebView2OnContainsFullScreenElementChanged(object? sender, object e)
        {
            try
            {
                if (Model.IsVideoPopoutVisible)
                {
                    if (PopoutWebBrowser.CoreWebView2.ContainsFullScreenElement)
                    {
                        this._previousPopoutSize = ((int)Canvas.GetLeft(PopoutControlCanvasComponent), 
                            (int)Canvas.GetTop(PopoutControlCanvasComponent), 
                            (int)PopoutControlCanvasComponent.ActualWidth, 
                            (int)PopoutControlCanvasComponent.ActualHeight);
                        Canvas.SetLeft(PopoutControlCanvasComponent, 0);
                        Canvas.SetTop(PopoutControlCanvasComponent, 0);
                        PopoutControlCanvasComponent.Width = this.ActualWidth;
                        PopoutControlCanvasComponent.Height = this.ActualHeight - 0;
                        // A margin of -20 at the top and +20 at the bottom shifts the browser up
                        // by 20 units without changing its height.
                        PopoutWebBrowser.Margin = new Thickness(0, -20, 0, 20);
                    }
                    else
                    {
                        Canvas.SetLeft(PopoutControlCanvasComponent, this._previousPopoutSize.Item1);
                        Canvas.SetTop(PopoutControlCanvasComponent, this._previousPopoutSize.Item2);
                        PopoutControlCanvasComponent.Width = this._previousPopoutSize.Item3;
                        PopoutControlCanvasComponent.Height = this._previousPopoutSize.Item4;
                        PopoutWebBrowser.Margin = new Thickness(0, 0, 0, 0);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// CoreWebView2 exists only after the web environment is created, so the fullscreen
        /// subscription has to follow the await. Before that, the Windows Forms host is handed to
        /// the game view.
        /// </summary>
        private async void AirspaceVisualComponentOnAirspaceInitialized()
        {
            if (this.AirspaceView.WindowsFormsHost != null)
            {
                GameView.WindowsFormsHost = AirspaceView.WindowsFormsHost;
            }
            try
            {
                await WebUtil.TryCreateWebEnvironment(this.PopoutWebBrowser);
                // Removing first keeps repeated initialization from attaching the handler twice.
                // If creation throws, the handler is never attached.
                this.PopoutWebBrowser.CoreWebView2.ContainsFullScreenElementChanged -= CoreWebView2OnContainsFullScreenElementChanged;
                this.PopoutWebBrowser.CoreWebView2.ContainsFullScreenElementChanged += CoreWebView2OnContainsFullScreenElementChanged;
            }
            catch (Exception)
            {
                
            }
        }

        private void MainButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The play button opens and closes the play flyout.
            Model.GameService.IsPlayButtonExpanded = !Model.GameService.IsPlayButtonExpanded;
        }

        /// <summary>
        /// Any preview left-click here switches back to the home view, before child controls handle
        /// the click.
        /// </summary>
        private void UIElement_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Model.SetHomeViewCommand.Execute();
        }

        /// <summary>
        /// Closes the DropDownButton that contains the clicked element, if there is one.
        /// </summary>
        private void EventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement fe)
            {
                var ddb = TreeHelper.GetVisualAncestor<DropDownButton>(fe);
                if (ddb != null)
                {
                    ddb.IsExpanded = false;
                }
            }
        }

        /// <summary>
        /// Runs on every open or close change of the flyout, but refreshes only while the equipment
        /// view is open.
        /// </summary>
        private async void Flyout_OnIsOpenChanged(object sender, RoutedEventArgs e)
        {
            if (Model.GameService.IsEquipmentViewOpen)
            {
                await EditEquipmentView.Model.CmdRefreshAllCommand();
            }
        }

        private void MainControl_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            TryUpdateSize(e);
        }

        /// <summary>
        /// Each press marks the login service as active. A double-click that does not come from a
        /// button or tab toggles fullscreen. A single click refocuses the home view, collapses the
        /// play flyout and drags the window.
        /// </summary>
        private void DragBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Model.LoginService.LastActive = DateTime.UtcNow;
                if (e is { ClickCount: 2, LeftButton: MouseButtonState.Pressed }
                    && e.OriginalSource is not (System.Windows.Controls.Button or TabItem))
                {
                    MainWindow.Model.IsFullScreen = !MainWindow.Model.IsFullScreen;
                }

                if (e is { ClickCount: 1, LeftButton: MouseButtonState.Pressed })
                {
                    if(HomeViewModel.CurrentHomeViewModel?.View != null)
                    {
                        HomeViewModel.CurrentHomeViewModel?.View?.CheckFocus(true);
                        Model.GameService.IsPlayButtonExpanded = false;
                    }
                    // DragMove returns only when the mouse is released, so the tab focus update
                    // below runs after the drag ends.
                    Model.MainWindow.DragMove();
                    Model.TryUpdateTabControlFocus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marking double-clicks as handled stops them from going on to other handlers.
        /// </summary>
        private void MouseDoubleClickEventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// While the game view has focus, the key is raised again as a PreviewKeyDown with GameView
        /// as its source and the current tick count as its timestamp, sent through the input
        /// manager.
        /// </summary>
        private void AirspaceHost_OnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Model.GameService.IsGameViewFocused)
                {
                    e.Handled = false;
                    var eventArgs = new KeyEventArgs(e.KeyboardDevice, e.InputSource, Environment.TickCount, e.Key)
                    {
                        RoutedEvent = Keyboard.PreviewKeyDownEvent,
                        Source = GameView,
                    };
                    InputManager.Current.ProcessInput(eventArgs);
                }
            }
            catch (Exception)
            {
                
            }

        }

        /// <summary>
        /// The main screen is shown in the airspace window, whose key presses never reach the main
        /// window. Unhandled ones are raised on the main window, so its shortcuts
        /// (MainWindow_OnKeyDown) still apply.
        /// </summary>
        private void AirspaceContent_OnKeyDown(object sender, KeyEventArgs e)
        {
            var eventArgs = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key)
            {
                RoutedEvent = Keyboard.KeyDownEvent
            };
            // If MainWindow is null, eventArgs.Handled stays false, so the original press stays
            // unhandled.
            MainWindow?.RaiseEvent(eventArgs);
            e.Handled = eventArgs.Handled;
        }

        /// <summary>
        /// Tab focus is set at load only when the control is already visible.
        /// </summary>
        private void MainControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible)
            {
                Model.TryUpdateTabControlFocus();
            }
        }

        /// <summary>
        /// Messages are parsed with the settings from ConfigManager. Only those whose Type is
        /// "plyr-event" go to the replay service, and parse or service exceptions are discarded.
        /// </summary>
        private async void PopoutWebBrowser_OnWebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                var plyrEvent = JsonConvert.DeserializeObject<PlyrEventMessage>(e.WebMessageAsJson, ConfigManager.IgnoreSerializerErrorSettings);
                if (plyrEvent?.Type == "plyr-event")
                {
                    await Model.ReplayService.OnPlayerEventMessage(plyrEvent).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}

/*
 * Places the observer popout window on a remembered monitor. When the window closes, it finds
 * which screen holds its top-left corner and saves that screen's index in the overlay group window
 * settings; on first load it moves to that screen and maximizes. Any exception in either handler
 * is caught and ignored, so placement problems never stop the window from opening or closing.
 */
using Welrenia.Avalon.Client.Config;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Application = System.Windows.Application;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;

namespace Welrenia.Avalon.Client.View.Observe
{
    /// <summary>
    /// Interaction logic for ObserverPopoutWindow.xaml
    /// </summary>
    public partial class ObserverPopoutWindow : MetroWindow
    {
        /// <summary>
        /// Set on the first visible load so placement is applied once per window instance.
        /// </summary>
        bool _loaded;

        public ObserverPopoutWindow()
        {
            InitializeComponent();
            Closing += OnClosed;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsVisible)
                {
                    if (!_loaded)
                    {
                        _loaded = true;
                        // Find the right monitor
                        int popoutIndex =
                            ConfigManager.Instance.RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings
                                .PopoutDisplayIndex;
                        // An index of -1 skips placement; an index past the number of current
                        // screens gives null from ElementAtOrDefault and is also skipped.
                        if (popoutIndex != -1)
                        {
                            var sc = new List<Screen>(Screen.AllScreens).ElementAtOrDefault(popoutIndex);
                            if (sc != null)
                            {
                                // The window is set to Normal before moving because a maximized
                                // window is not repositioned by Left and Top; maximizing
                                // afterwards fills the target screen.
                                WindowState = WindowState.Normal;
                                Left = sc.Bounds.Left;
                                Top = sc.Bounds.Top;
                                WindowState = WindowState.Maximized;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Hooked to Closing, so the position is read while the window still exists.
        /// </summary>
        private void OnClosed(object? sender, EventArgs e)
        {
            try
            {
                if (sender is Window window)
                {
                    // A 5x5 rectangle at the window's top-left corner; with screens at X 0–1920
                    // and 1920–3840 and Left = 1920, only the second screen intersects and index 1
                    // is saved.
                    var rect = new Rectangle((int)window.Left, (int)window.Top, 5, 5);
                    var sc = Screen.AllScreens.ToList();
                    var screen = sc.FirstOrDefault((o) => o.Bounds.IntersectsWith(rect));
                    if (screen != null)
                    {
                        var displayIndex = sc.IndexOf(screen);
                        ConfigManager.Instance.RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings
                                .PopoutDisplayIndex =
                            displayIndex;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}

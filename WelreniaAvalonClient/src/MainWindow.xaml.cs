/*
 * Pairs a WPF main window with its view model. The window takes the view model from its
 * DataContext and links the two. On load it hooks the Win32 message loop so that starting a move
 * or resize briefly turns off full-window dragging. On close it shows an exit dialog unless the
 * close comes from logout. Enter and Escape are routed to chat focus and to collapsing the play
 * button. The view model creates its commands lazily, mirrors queue state from GameService events,
 * refreshes the queued time with a 300 ms timer, drives full-screen and minimized state on the
 * window, and swaps the window icon on notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using RalvoZa.Controllers.Group;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.Annotations;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace Welrenia.Avalon.Client
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow, IDisposable, IMultiView, INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps the message hook from being added a second time if Loaded fires again.
        /// </summary>
        private bool hasHooked;
        /// <summary>
        /// SC_SIZE and SC_MOVE are WM_SYSCOMMAND command codes, compared after masking off the low
        /// four bits. The two SPI values are the SystemParametersInfo actions that read and set the
        /// full-window drag setting.
        /// </summary>
        public const int SC_SIZE = 0xF000;
        public const int SC_MOVE = 0xF010;
        public const int SPI_GETDRAGFULLWINDOWS = 38;
        public const int SPI_SETDRAGFULLWINDOWS = 37;

        /// <summary>
        /// Null until MainControl exists.
        /// </summary>
        public System.Windows.Controls.Viewbox MainViewbox => MainControl?.MainControlViewBox;

        /// <summary>
        /// Holds the exit dialog only while it is open, so the Activated handler can bring it to
        /// the front; it is null at all other times.
        /// </summary>
        private ExitWindow _exitDialog;

        public MainWindow()
        {
            // Model is read from DataContext after InitializeComponent, so the markup must supply
            // a MainWindowViewModel; otherwise Model is null and the next line throws.
            InitializeComponent();

            Model = DataContext as MainWindowViewModel;
            Model.View = this;
            this.Closed += OnClosed;
        }

        /// <summary>
        /// Both imports bind the same Win32 entry point. This form reads the current value into
        /// lpvParam; the other form passes the new value for the set action in uParam.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Auto)]
        public static extern int GetSystemParametersInfo(int uAction, int uParam, out int lpvParam, int fuWinIni);

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Auto)]
        public static extern int SetSystemParametersInfo(int uAction, int uParam, int lpvParam, int fuWinIni);

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Registered as an HwndSource hook in MainWindow_OnLoaded. It reacts only to
        /// WM_SYSCOMMAND, never sets handled, and returns zero.
        /// </summary>
        public nint WndProc(
            nint hwnd,
            int msg,
            nint wParam,
            nint lParam,
            ref bool handled)
        {
            if (msg == 0x0112) // WM_SYSCOMMAND
            {
                try
                {
                    // The mask clears the low four bits so only the command is compared. For
                    // example, a wParam of 0xF012 masks to 0xF010, which equals SC_MOVE.
                    int command = wParam.ToInt32() & 0xFFF0;

                    // Detect Move or Resize start
                    if (command == SC_SIZE || command == SC_MOVE)
                    {
                        // Reads the current setting; a nonzero value means full-window dragging is
                        // on.
                        int isDragFullWindow;
                        GetSystemParametersInfo(SPI_GETDRAGFULLWINDOWS, 0, out isDragFullWindow,
                            0);

                        // The setting is switched off only if it was on, and the task below
                        // switches it back on only in that case, so a user who had it off keeps it
                        // off.
                        if (isDragFullWindow != 0)
                            SetSystemParametersInfo(SPI_SETDRAGFULLWINDOWS, 0, 0, 0);

                        // The hook returns at once and the setting is restored 250 ms later on a
                        // thread-pool task, so it stays off for the start of the move or size that
                        // this message begins.
                        Task.Run(async () =>
                        {
                            await Task.Delay(250);
                            if (isDragFullWindow != 0)
                                SetSystemParametersInfo(SPI_SETDRAGFULLWINDOWS, 1, 0, 0);
                        });
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // handled stays false, so WPF and the default window procedure still process the
            // message.
            return IntPtr.Zero;
        }

        private void OnClosed(object sender, EventArgs e)
        {
        }

        public MainWindowViewModel Model { get; }

        /// <summary>
        /// Called at logout, when this per-login window is released: stops the view models' timers,
        /// and the home view model lets go of the services' chat and channel events, which the next
        /// login's home view model handles.
        /// </summary>
        public void Dispose()
        {
            // Each step is null-conditional, so parts that were never created are skipped.
            Model?.Dispose();
            MainControl?.Model?.Dispose();
            MainControl?.HomeView?.Model?.Dispose();
        }

        private async void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // Set by CmdLogout, so a logout closes the window without the exit dialog.
            if (Model.IsLogoutClose)
            {
                e.Cancel = false;
                return;
            }

            // ShowDialog blocks until the exit window closes; during that time _exitDialog is
            // non-null for MainWindow_OnActivated.
            _exitDialog = new();
            _exitDialog?.ShowDialog();

            var result = _exitDialog?.Result;
            _exitDialog = null;

            // Only OK or Yes lets the close go ahead and exits the app. A null result or any other
            // button cancels the close.
            if (result?.Result is ButtonResult.OK or ButtonResult.Yes)
            {
                e.Cancel = false;
                App.ExitApp();
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void MainWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            var focusedControl = Keyboard.FocusedElement;

            // Enter moves focus to chat unless the key was already handled or a TextBox has focus.
            // The returned Task is discarded, but the method has no awaits, so it runs to
            // completion here.
            if (!e.Handled && focusedControl is not TextBox && e.Key == Key.Enter)
            {
                Model.CmdFocusChatCommand();
            }

            // Escape updates tab focus, re-checks home view focus, and collapses an expanded play
            // button. Only that last step marks the key handled.
            if (e.Key == Key.Escape)
            {
                try
                {
                    MainControl?.Model?.TryUpdateTabControlFocus();

                    HomeViewModel.CurrentHomeViewModel?.View?.CheckFocus(true);
                    
                    if (Model.GameService.IsPlayButtonExpanded)
                    {
                        Model.GameService.IsPlayButtonExpanded = false;
                        e.Handled = true;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        private void MainWindow_OnStateChanged(object sender, EventArgs e)
        {
            // Syncing from the real state causes no loop. On true the setter re-assigns Minimized;
            // on false the window is no longer minimized, so the setter leaves its state alone.
            Model.IsMinimized = WindowState == WindowState.Minimized;
        }

        private void MainWindow_OnActivated(object sender, EventArgs e)
        {
            try
            {
                // If the main window is activated while the exit dialog is open, the dialog is
                // brought to the front.
                if (_exitDialog != null)
                {
                    Util.CommonWindowUtil.GlobalActivate(_exitDialog);
                }

                // Records the time of activation in UTC.
                Model.LoginService.LastActive = DateTimeOffset.UtcNow;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Forces software rendering for this window.
            ControlUtil.SetRenderMode(this, RenderMode.SoftwareOnly);
            // A PresentationSource exists only once the window has a handle, which is why the hook
            // is added on Loaded. It is added only on the first load that finds an HwndSource.
            if (!hasHooked)
                if (this != null)
                    if (PresentationSource.FromVisual(this) is HwndSource source)
                    {
                        hasHooked = true;
                        source.AddHook(WndProc);
                    }
        }
    }

    /// <summary>
    /// The constructor publishes each new instance as CurrentMainWindowViewModel, so static callers
    /// reach the most recently constructed one.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Runs only while finding a match, ticking every 300 ms to refresh QueuedDuration.
        /// </summary>
        private readonly DispatcherTimer _findingMatchTimer;
        private readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase
            .GetCurrentMethod().DeclaringType);
        /// <summary>
        /// DateTimeOffset.MinValue means not queued, and QueuedDuration then reads "00:00".
        /// </summary>
        private DateTimeOffset _findingMatchStartTime;
        private DelegateCommand _closeWindowCommand;
        private EArenaSettings _currentFindingMatchSettings;
        private DelegateCommand _exitApplication;
        private DelegateCommand _focusChatCommand;
        private DelegateCommand _hidePlayButtonCommand;
        private bool _isDialogMinimized;
        private bool _isDraftQueue;
        private bool _isFindingMatch;
        private bool _isFullScreen;
        private bool _isLogoutClose;
        private bool _isMinimized;
        private DelegateCommand _logout;
        private DelegateCommand _mainButtonClickedCommand;
        private DelegateCommand<object> _mainWindowAction;
        private DelegateCommand _restoreDialogCommand;
        private DelegateCommand _testCommand;
        private DelegateCommand _userButtonDropDownCommand;

        public MainWindowViewModel(PlayerOverlayInformationService playerOverlayInformationService,
            ApplicationCommands applicationCommands, DialogCoordinator dialogCoordinator,
            GameService gameService, UpdateService updateService,
            LoginService loginService)
        {
            CurrentMainWindowViewModel = this;
            LoginService = loginService;

            // A DispatcherTimer ticks on the dispatcher of the thread that created it.
            _findingMatchTimer = new()
            {
                Interval = TimeSpan.FromMilliseconds(300)
            };

            _findingMatchTimer.Tick += FindingMatchTimerOnTick;

            ApplicationCommands = applicationCommands;
            DialogCoordinator = dialogCoordinator;

            GameService = gameService;
            // These handlers on the longer-lived GameService are removed again in Dispose.
            GameService.NotificationChanged += NotificationChanged;
            GameService.IsQueuedChanged += IsQueuedChanged;
            UpdateService = updateService;
            PlayerOverlayInformationService = playerOverlayInformationService;
        }

        /// <summary>
        /// Each command is created on first read and cached in its field, and it wraps the matching
        /// Cmd method in an async lambda.
        /// </summary>
        public DelegateCommand CloseWindowCommand => _closeWindowCommand ??=
            new(async () => { await CmdCloseWindowCommand(); });

        public ConfigSettings ConfigSettings => ConfigManager.Instance.ConfigSettings;
        public EArenaSettings CurrentFindingMatchSettings
        {
            get => _currentFindingMatchSettings;
            set
            {
                if (value == _currentFindingMatchSettings)
                    return;
                _currentFindingMatchSettings = value;
                OnPropertyChanged();
                // FindingMatchText depends on this value and on IsDraftQueue, so both setters
                // raise it.
                OnPropertyChanged(nameof(FindingMatchText));
            }
        }

        public DelegateCommand ExitApplication => _exitApplication ??=
            new(async () => { await CmdExitApplication(); });

        public DialogCoordinator DialogCoordinator { get; set; }

        /// <summary>
        /// Formats as the settings' ToString text plus " (Draft)" when IsDraftQueue is true. With a
        /// null setting this is an empty string, or just " (Draft)".
        /// </summary>
        public string FindingMatchText => $"{CurrentFindingMatchSettings}{(IsDraftQueue ? " (Draft)" : "")}";

        public DelegateCommand FocusChatCommand => _focusChatCommand ??=
            new(async () => { await CmdFocusChatCommand(); });

        public GameService GameService { get; set; }

        public DelegateCommand HidePlayButtonCommand => _hidePlayButtonCommand ??=
            new(async () => { await CmdHidePlayButtonCommand(); });

        public bool IsDialogMinimized
        {
            get => _isDialogMinimized;
            set
            {
                if (value == _isDialogMinimized)
                    return;
                _isDialogMinimized = value;
                OnPropertyChanged();
            }
        }

        public bool IsDraftQueue
        {
            get => _isDraftQueue;
            set
            {
                if (value == _isDraftQueue)
                    return;
                _isDraftQueue = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FindingMatchText));
            }
        }

        public bool IsFindingMatch
        {
            get => _isFindingMatch;
            set
            {
                if (value == _isFindingMatch)
                    return;
                try
                {
                    // Starting records the start time and runs the timer. Stopping resets the
                    // start time and raises QueuedDuration once, so the display returns to
                    // "00:00".
                    if (value)
                    {
                        _findingMatchStartTime = DateTimeOffset.UtcNow;
                        _findingMatchTimer?.Start();
                    }
                    else
                    {
                        _findingMatchTimer?.Stop();
                        _findingMatchStartTime = DateTimeOffset.MinValue;
                        OnPropertyChanged(nameof(QueuedDuration));
                    }

                    // Any exception from the timer or the service is swallowed, and the field and
                    // the notification below still update.
                    GameService.IsQueued = value;
                }
                catch (Exception e)
                {
                    // ignored
                }

                _isFindingMatch = value;

                OnPropertyChanged();
            }
        }

        public bool IsFullScreen
        {
            get => _isFullScreen;
            set
            {
                // There is no equality check, so every set reapplies the window styling and raises
                // the change.
                _isFullScreen = value;
                OnPropertyChanged();

                try
                {
                    // The window changes are queued on the UI dispatcher, so the setter returns
                    // before they apply. The captured value picks the branch.
                    Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        var window = View;
                        // Padding on the window and on the airspace window is cleared in both
                        // modes.
                        window?.SetCurrentValue(Control.PaddingProperty, new Thickness(0));
                        window?.MainControl?.AirspaceView?.AirspaceWindow?.SetCurrentValue(Control.PaddingProperty,
                            new Thickness(0));

                        // Full screen means no resizing and maximized. Windowed means a resize
                        // grip and normal state. WindowStyle is None in both modes.
                        if (value)
                        {
                            window.SetCurrentValue(Window.ResizeModeProperty, ResizeMode.NoResize);
                            window.SetCurrentValue(Window.WindowStyleProperty, WindowStyle.None);
                            window.SetCurrentValue(Window.WindowStateProperty, WindowState.Maximized);
                        }
                        else
                        {
                            window.SetCurrentValue(Window.ResizeModeProperty, ResizeMode.CanResizeWithGrip);
                            window.SetCurrentValue(Window.WindowStyleProperty, WindowStyle.None);
                            window.SetCurrentValue(Window.WindowStateProperty, WindowState.Normal);
                        }
                    });
                }
                catch (Exception e)
                {
                    // ignored
                }
            }
        }

        public bool IsLogoutClose
        {
            get => _isLogoutClose;
            set
            {
                if (value == _isLogoutClose)
                    return;
                _isLogoutClose = value;
                OnPropertyChanged();
            }
        }

        public bool IsMinimized
        {
            get => _isMinimized;
            set
            {
                if (value == _isMinimized)
                    return;
                _isMinimized = value;

                // True minimizes the view. False restores it only if it is still minimized: to
                // Maximized in full screen, otherwise to Normal. View must be set.
                if (value)
                {
                    View.WindowState = WindowState.Minimized;
                }
                else if (View.WindowState == WindowState.Minimized)
                {
                    View.WindowState = IsFullScreen ? WindowState.Maximized : WindowState.Normal;
                }
                OnPropertyChanged();
            }
        }
        public static HomeViewModel CurrentHomeViewModel => HomeViewModel.CurrentHomeViewModel;

        public static MainWindowViewModel CurrentMainWindowViewModel { get; private set; }

        public bool KeepAlive => false;

        public ApplicationCommands ApplicationCommands { get; set; }

        public LoginService LoginService { get; set; }

        public DelegateCommand Logout => _logout ??=
            new(async () => { await CmdLogout(); });

        public DelegateCommand MainButtonClickedCommand => _mainButtonClickedCommand ??=
            new(async () => { await CmdMainButtonClickedCommand(); });

        public DelegateCommand<object> MainWindowAction =>
            _mainWindowAction ??= new DelegateCommand<object>(WindowAction);

        public PlayerOverlayInformationService PlayerOverlayInformationService { get; }

        public string QueuedDuration
        {
            get
            {
                // Returns "00:00" while not queued.
                if (_findingMatchStartTime == DateTimeOffset.MinValue)
                    return "00:00";

                TimeSpan duration = DateTimeOffset.UtcNow - _findingMatchStartTime;
                // mm\:ss shows only the minutes and seconds parts, so 75 seconds gives "01:15" and
                // 1 h 2 min 5 s gives "02:05".
                return $"{duration:mm\\:ss}";
            }
        }

        public DelegateCommand RestoreDialogCommand => _restoreDialogCommand ??=
            new(async () => { await CmdRestoreDialogCommand(); });

        public RuntimeSettings RuntimeSettings => ConfigManager.Instance.RuntimeSettings;
        public DelegateCommand<object> ShowInputDialogCommand { get; set; }

        public DelegateCommand TestCommand => _testCommand ??= new DelegateCommand(async () => { await CmdTestCommand(); });

        public UpdateService UpdateService { get; set; }

        public DelegateCommand UserButtonDropDownCommand => _userButtonDropDownCommand ??=
            new(async () => { await CmdUserButtonDropDownCommand(); });

        public MainWindow View { get; set; }

        /// <summary>
        /// Called when the per-login window is released; the game service outlives it, so its
        /// events are let go as well.
        /// </summary>
        public void Dispose()
        {
            // Stops the timer and unhooks from GameService. The static current-instance properties
            // are left as they are.
            _findingMatchTimer?.Stop();
            GameService.NotificationChanged -= NotificationChanged;
            GameService.IsQueuedChanged -= IsQueuedChanged;
        }

        public async Task CmdHidePlayButtonCommand()
        {
            // Does nothing if the config manager, the runtime settings or the overlay settings are
            // missing.
            var overlaySettings = ConfigManager
                .Instance?.RuntimeSettings?.RuntimeOverlaySettings;
                
            if (overlaySettings != null)
                overlaySettings.IsSetupPlayButtonEnabled = false;
        }

        public async Task CmdUserButtonDropDownCommand()
        {
            // Only when Left Ctrl is held during the drop-down command is the admin toggle
            // executed; otherwise nothing happens.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
                ApplicationCommands.ToggleAdminCommand.Execute();
        }

        public async Task CmdFocusChatCommand()
        {
            try
            {
                // Nothing changes while the game view has focus. Both static view models are read
                // before either view is checked, so if either is null the exception lands in the
                // catch and focus stays put.
                if (!GameService.IsGameViewFocused)
                {
                    var homeView = HomeViewModel.CurrentHomeViewModel.View;
                    var draftView = DraftViewModel.CurrentDraftViewModel.View;

                    // The home chat wins when both views are visible. Text is selected before
                    // focusing, and only when focus is not already inside the box.
                    if (homeView is { IsVisible: true })
                    {
                        if (!homeView.HomeChatTextBox.IsKeyboardFocusWithin)
                        {
                            homeView.HomeChatTextBox.SelectAll();
                            homeView.HomeChatTextBox.Focus();
                        }
                    }
                    else if (draftView is { IsVisible: true })
                        if (!draftView.DraftChatTextBox.IsKeyboardFocusWithin)
                        {
                            draftView.DraftChatTextBox.SelectAll();
                            draftView.DraftChatTextBox.Focus();
                        }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public async Task CmdCloseWindowCommand()
        {
            // The close is ignored while the game view has focus. Otherwise Close runs
            // MainWindow_OnClosing and its exit dialog.
            if (!GameService.IsGameViewFocused)
                View.Close();
        }

        public async Task CmdRestoreDialogCommand()
        {
            await ApplicationCommands.ShowDialog();
        }

        public async Task CmdMainButtonClickedCommand()
        {
            // The event is static, so its subscribers hear clicks from any instance.
            MainButtonClicked?.Invoke();
        }

        public static event Action MainButtonClicked;

        public void WindowAction(object obj)
        {
            try
            {
                // Forwards the parameter to the main control's view model. Any failure, including
                // an unset View or MainControl, is swallowed.
                View.MainControl.Model.MainWindowAction.Execute(obj);
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        private void NotificationChanged(bool enabled)
        {
            try
            {
                // When enabled, the taskbar flashes only if this window is not in the foreground,
                // and the notification icon is shown. When disabled, the normal icon is restored.
                // Failures are logged at Info level.
                if (enabled)
                {
                    WindowInteropHelper wind = new(View);
                    if (Util.CommonWindowUtil.GetForegroundWindow() != wind.Handle)
                        Util.CommonWindowUtil.FlashWindow(wind.Handle, true);
                    View.Icon =
                        new System.Windows.Media.Imaging.BitmapImage(
                            new Uri(
                                "pack://application:,,,/Welrenia.Avalon.Client;component/Resource/Images/pyramidnotif.ico",
                                UriKind.Absolute));
                }
                else
                {
                    View.Icon = new System.Windows.Media.Imaging.BitmapImage(
                        new Uri("pack://application:,,,/Welrenia.Avalon.Client;component/Resource/Images/pyramid.ico",
                            UriKind.Absolute));
                }
            }
            catch (Exception e)
            {
                _log?.Info(e);
            }
        }

        public async Task CmdExitApplication()
        {
            // While the game view has focus this exits the game instead; otherwise the window
            // close goes through the exit dialog.
            if (GameService.IsGameViewFocused)
                await ApplicationCommands.CmdExitGame();
            else
                View.Close();
        }

        public async Task CmdLogout()
        {
            // The flag is set before Close, so MainWindow_OnClosing skips the exit dialog.
            IsLogoutClose = true;
            View?.Close();
        }

        public async Task CmdTestCommand()
        {
            Console.WriteLine("MainWindowViewModel Test");
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void IsQueuedChanged(bool obj)
        {
            // Mirrors the service's queue state into IsFindingMatch, which starts or stops the
            // timer.
            IsFindingMatch = obj;
        }

        private void FindingMatchTimerOnTick(object sender, EventArgs e)
        {
            // Raises QueuedDuration so bindings re-read the elapsed time on each tick.
            ThreadUtil.InvokeIfNecessary(() => { OnPropertyChanged(nameof(QueuedDuration)); });
        }
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Gma.System.MouseKeyHook;
using MahApps.Metro.Controls;
using Microsoft.Web.WebView2.Core;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Airspace;
using Welrenia.Avalon.Client.View.Game;
using Welrenia.Avalon.Client.Util;
using Unity;
using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;

namespace Welrenia.Avalon.Client.View.Login;

/// <summary>
/// Interaction logic for LoginWindow.xaml
/// </summary>
public partial class LoginWindow : MetroWindow
{
    private readonly IKeyboardMouseEvents m_GlobalHook;
    private ChatRadioViewModel _chatRadioViewModel;
    private GameViewModel _game;
    public bool _hasLaunchedSplash;
    private MainControlViewModel _mainControlViewModel;
    private MainWindowViewModel _mainWindowViewModel;
    private MainWindow _sessionWindow;
    private Window _popupWindow;

    public LoginWindowViewModel Model { get; set; }

    public LoginWindow()
    {
        InitializeComponent();
        // The view model comes from the DataContext set in XAML, so it exists only after
        // InitializeComponent.
        Model = DataContext as LoginWindowViewModel;
        Model.View = this;
        Loaded += OnLoaded;

        Model.GameService.GameFocused += GameServiceOnGameFocused;

        // Input that goes to the embedded game never reaches WPF, so it is read by a global hook.
        m_GlobalHook = Hook.GlobalEvents();
        m_GlobalHook.MouseDownExt += GlobalHookMouseDownExt;
        m_GlobalHook.KeyDown += GlobalHookKeyDown;
    }


    private void NewWindowOnWindowCloseRequested(object sender, object e)
    {
        // A pop-up that closes itself passes on the address its page was showing at that moment.
        if (sender is CoreWebView2 coreWebView2) Model.DiscordCodeUriResponded?.Invoke(coreWebView2.Source);
    }

    private void GameServiceOnGameFocused()
    {
    }

    // ReSharper disable once AsyncVoidMethod
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // The flag keeps the splash to one showing per window, even if Loaded fires again.
            if (!_hasLaunchedSplash)
            {
                _hasLaunchedSplash = true;
                if (App.CommandLineOptions.IsShowingSplash) new SplashWindow().Show();
            }

            // The browser environment is only set up while the window is visible.
            if (IsVisible)
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    await WebUtil.TryCreateWebEnvironment(WebBrowser);
                    // Loaded can fire again when the window is reloaded, so each handler is
                    // removed before it is added, which keeps it attached only once.
                    WebBrowser.CoreWebView2.FrameNavigationStarting -= CoreWebView2OnFrameNavigationStarting;
                    WebBrowser.CoreWebView2.WindowCloseRequested -= CoreWebView2OnWindowCloseRequested;
                    WebBrowser.CoreWebView2.NewWindowRequested -= CoreWebView2OnNewWindowRequested;

                    WebBrowser.CoreWebView2.FrameNavigationStarting += CoreWebView2OnFrameNavigationStarting;
                    WebBrowser.CoreWebView2.WindowCloseRequested += CoreWebView2OnWindowCloseRequested;
                    WebBrowser.CoreWebView2.NewWindowRequested += CoreWebView2OnNewWindowRequested;
                });
        }
        catch (Exception exception)
        {
        }
    }

    private async void CoreWebView2OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
    {
        // Marking the request handled stops WebView2 from opening its own window; the helper hosts
        // the pop-up instead.
        e.Handled = true;
        var createResult = await PopupWindowHelper.GeneratePopupWindow(sender as CoreWebView2, e);
        if (createResult != null)
        {
            _popupWindow = createResult.Window;
            if (createResult.WebView2 != null)
            {
                createResult.WebView2.NavigationStarting += WebView2OnNavigationStarting;
                // CoreWebView2 is null when the popup's browser environment could not be created.
                if (createResult.WebView2.CoreWebView2 != null)
                    createResult.WebView2.CoreWebView2.WindowCloseRequested += NewWindowOnWindowCloseRequested;
            }
        }
    }

    private void WebView2OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
        if (e?.Uri?.StartsWith(@"https://localhost") == true)
        {
            _popupWindow?.Close();
            _popupWindow = null;
            Model.DiscordCodeUriResponded?.Invoke(e.Uri);
        }
    }

    private void CoreWebView2OnWindowCloseRequested(object sender, object e)
    {
    }

    private void CoreWebView2OnFrameNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
    }

    private void GlobalHookMouseDownExt(object sender, MouseEventExtArgs e)
    {
        try
        {
            ResolveViewModels();

            if (_mainControlViewModel is { IsGameView: true })
                if (_game != null)
                {
                    var isActive = LoginService.Instance.GameService.IsActive;
                    // The middle button over the game opens the chat radio, or closes it at its root.
                    if (isActive && e.Button == System.Windows.Forms.MouseButtons.Middle && LoginService.Instance.GameService.IsGameFocused
                        && ConfigManager.Instance.RuntimeSettings.RuntimeOverlaySettings.IsGameRadioEnabled)
                    {
                        if (_game.IsChatRadioActive) _chatRadioViewModel?.Close();
                        else _game.IsChatRadioActive = true;
                    }
                }
        }
        catch (Exception exception)
        {
        }
    }

    /// <summary>
    /// Keys typed into the game: Enter opens the in-game chat and "/" opens it with a slash. While
    /// the chat radio is open, its labels R T G B Z X C V pick options and Escape closes it. The
    /// keys used here are kept from the game; keys in the WPF game view go to its own handler.
    /// </summary>
    private void GlobalHookKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
        try
        {
            ResolveViewModels();

            if (_mainControlViewModel is not { IsGameView: true } || _game == null || !LoginService.Instance.GameService.IsGameFocused)
                return;

            if (_game.IsChatRadioActive && _chatRadioViewModel != null)
            {
                var option = _chatRadioViewModel.FindCategoryOption(e.KeyCode.ToString());
                if (option >= 0)
                {
                    e.Handled = true;
                    Dispatcher.InvokeAsync(() => _chatRadioViewModel.SelectCategoryOption(option));
                }
                else if (e.KeyData == System.Windows.Forms.Keys.Escape)
                {
                    e.Handled = true;
                    _chatRadioViewModel.Close();
                }
                return;
            }

            var isSlash = e.KeyData is System.Windows.Forms.Keys.OemQuestion or System.Windows.Forms.Keys.Divide;
            if (isSlash || e.KeyData == System.Windows.Forms.Keys.Enter)
            {
                // The hook must return quickly, so the focus moves after it.
                e.Handled = true;
                Dispatcher.InvokeAsync(() => _game.FocusInGameChat(isSlash));
            }
        }
        catch (Exception exception)
        {
        }
    }

    private void ResolveViewModels()
    {
        // Each login builds a new main window with new view models, so they are resolved again
        // for it, and none are kept while no main window is open.
        if (!ReferenceEquals(_sessionWindow, Model.MainWindow))
        {
            _sessionWindow = Model.MainWindow;
            _mainWindowViewModel = null;
            _game = null;
            _mainControlViewModel = null;
            _chatRadioViewModel = null;
        }
        if (_sessionWindow == null)
            return;

        // Each view model is resolved only once it is registered, and stays null until then.
        if (_mainWindowViewModel == null)
            if (App.UnityContainer.IsRegistered<MainWindowViewModel>())
                _mainWindowViewModel = App.UnityContainer.Resolve<MainWindowViewModel>();

        if (_game == null)
            if (App.UnityContainer.IsRegistered<GameViewModel>())
                _game = App.UnityContainer.Resolve<GameViewModel>();

        if (_mainControlViewModel == null)
            if (App.UnityContainer.IsRegistered<MainControlViewModel>())
                _mainControlViewModel = App.UnityContainer.Resolve<MainControlViewModel>();

        _chatRadioViewModel ??= _game?.View?.ChatRadio.Model;
    }

    private void UIElement_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        Model.LoginSettings.UpdateValues();
    }

    private void LoginWindow_OnClosing(object sender, CancelEventArgs e)
    {
        // Closing this window shuts down the whole app.
        m_GlobalHook.Dispose();
        App.ExitApp();
    }
}

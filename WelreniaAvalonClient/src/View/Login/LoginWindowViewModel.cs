/*
 * Runs the login window. On connect it asks the web server for the game server address, falling
 * back to a plain-text address file, and then gets a Discord access token. It gets that token
 * either from a stored refresh token or from an OAuth popup opened in the embedded browser. The
 * bearer token is then exchanged at "auth/gettoken" for a service token. After that it builds the
 * SignalR chat connection, registers and shows the main window, hides itself, loads accounts,
 * users and groups, and tells sub-services about the login. A logout close of the main window
 * reverses these steps. LoginService.IsConnecting blocks overlapping connects, _loginCts lets
 * CmdCancel stop an ExecuteLogin in progress, and quick-login settings are reloaded and saved
 * through ConfigManager at several steps.
 */
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.Util;
using Welrenia.Avalon.Communication;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Communication.DataObject;
using Welrenia.Avalon.Communication.DataObject.DTO;
using Welrenia.Avalon.Communication.DataObject.DTO.Integration;
using RalvoZa.Controllers.Game;
using log4net;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using Unity;
using Unity.Lifetime;
using System.Data.Common;
using System.Management;

namespace Welrenia.Avalon.Client.View.Login
{
    /// <summary>
    /// Each settable property returns early when the new value equals the old one, so
    /// PropertyChanged fires only on real changes.
    /// </summary>
    public class LoginWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// LoginUsingToken compares this with the server's Error text by exact equality, trailing
        /// space included. On a match outside test login it clears the stored user, so the next
        /// connect takes the browser OAuth path.
        /// </summary>
        private static readonly string _badAccessTokenDiscord = "Error Requesting Discord Token (BadRequest) ";

        private readonly GroupService _groupService;

        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Replaced on every ExecuteLogin call after the previous source is cancelled, so only the
        /// newest login attempt keeps running; CmdCancel cancels whichever one is current.
        /// </summary>
        private CancellationTokenSource _loginCts;
        private LoginService _loginService;
        /// <summary>
        /// Created with the constructor overload that takes a callback and a dispatcher, which
        /// starts the timer at once; it ticks every 500 ms on the dispatcher of the thread that
        /// built this view model.
        /// </summary>
        private DispatcherTimer _updateLastLoginTimer;

        /// <summary>
        /// Nothing in this class invokes it. LoginUsingDiscord attaches a handler that treats the
        /// argument as the OAuth redirect URI and reads its "code" query value.
        /// </summary>
        public Action<string> DiscordCodeUriResponded;

        /// <summary>
        /// Resolved from the Unity container on every read, so it returns whatever instance the
        /// container's registration hands out.
        /// </summary>
        public static LoginWindowViewModel CurrentLoginWindowViewModel => App.UnityContainer.Resolve<LoginWindowViewModel>();

        public ApplicationCommands ApplicationCommands { get; set; }

        public DelegateCommand CancelCommand =>
            _cancelCommand ??= new DelegateCommand(async () => await CmdCancel());

        public ConfigSettings ConfigSettings => ConfigManager.Instance.ConfigSettings;

        /// <summary>
        /// CanExecute is re-queried only when IsCheckingForUpdates changes, because that is the
        /// only observed property. HandleLogin therefore checks IsConnecting again itself.
        /// </summary>
        public DelegateCommand ConnectCommand =>
            _connectCommand ??= new DelegateCommand(async () => await CmdConnect(), () => !LoginService.IsConnecting && !UpdateService.IsCheckingForUpdates)
                                .ObservesProperty(() => UpdateService.IsCheckingForUpdates);

        public HomeViewModel CurrentHomeViewModel
        {
            get => _currentHomeViewModel;
            set
            {
                if (Equals(value, _currentHomeViewModel)) {
                    return;
                }

                _currentHomeViewModel = value;
                OnPropertyChanged();
            }
        }

        public MainControlViewModel CurrentMainControlViewModel
        {
            get => _currentMainControlViewModel;
            set
            {
                if (Equals(value, _currentMainControlViewModel)) {
                    return;
                }

                _currentMainControlViewModel = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand DiscordLinkCommand =>
            _discordLinkCommand ??= new DelegateCommand(async () => await CmdDiscordLinkCommand());

        public DelegateCommand EnableTestModeCommand =>
            _enableTestModeCommand ??= new DelegateCommand(async () => await CmdEnableTestModeCommand());

        public GameService GameService { get; set; }

        public LoginService LoginService
        {
            get => _loginService;
            set
            {
                if (Equals(value, _loginService)) {
                    return;
                }

                _loginService = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read through on every access, so after QuickLoginSettings is replaced by a reload this
        /// returns the new object. It is null while ConfigManager or its quick-login settings are
        /// missing.
        /// </summary>
        public LoginSettings LoginSettings => ConfigManager.Instance?.QuickLoginSettings?.LoginSettings;

        public string LoginStatusText
        {
            get => _loginStatusText;
            set
            {
                if (value == _loginStatusText) {
                    return;
                }

                _loginStatusText = value;
                OnPropertyChanged();
            }
        }

        public MainWindow MainWindow
        {
            get => _mainWindow;
            set
            {
                if (Equals(value, _mainWindow)) {
                    return;
                }

                _mainWindow = value;
                // Keeps CurrentMainControlViewModel in step with the window; assigning null, as
                // MainWindowOnClosed does, clears it too.
                CurrentMainControlViewModel = MainWindow?.MainControl?.Model;
                OnPropertyChanged();
            }
        }

        public string NewAccountStatusText
        {
            get => _newAccountStatusText;
            set
            {
                if (value == _newAccountStatusText) {
                    return;
                }

                _newAccountStatusText = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand<object> RemoveLoginCommand =>
            _removeLoginCommand ??= new DelegateCommand<object>(async (o) => await CmdRemoveLoginCommand(o));

        public int SelectedLoginIndex
        {
            get => _selectedLoginIndex;
            set
            {
                if (value == _selectedLoginIndex) {
                    return;
                }

                _selectedLoginIndex = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand TwitchLinkCommand =>
            _twitchLinkCommand ??= new DelegateCommand(async () => await CmdTwitchLinkCommand());

        public UpdateService UpdateService
        {
            get => _updateService;
            set
            {
                if (Equals(value, _updateService)) {
                    return;
                }

                _updateService = value;
                OnPropertyChanged();
            }
        }

        public LoginWindow View { get; set; }

        public DelegateCommand YoutubeLinkCommand =>
            _youtubeLinkCommand ??= new DelegateCommand(async () => await CmdYoutubeLinkCommand());

        private DelegateCommand _cancelCommand;

        private DelegateCommand _connectCommand;

        private HomeViewModel _currentHomeViewModel;

        private MainControlViewModel _currentMainControlViewModel;

        private DelegateCommand _discordLinkCommand;

        private DelegateCommand _enableTestModeCommand;

        private string _loginStatusText;

        private MainWindow _mainWindow;

        private string _newAccountStatusText;

        private DelegateCommand<object> _removeLoginCommand;

        private int _selectedLoginIndex;

        private DelegateCommand _twitchLinkCommand;

        private UpdateService _updateService;

        private DelegateCommand _youtubeLinkCommand;

        /// <summary>
        /// Subscribes to quick-setting updates so bindings to LoginSettings refresh after
        /// ConfigManager swaps the settings object.
        /// </summary>
        public LoginWindowViewModel(GameService gameService, ApplicationCommands applicationCommands, GroupService groupService, LoginService loginService, UpdateService updateService)
        {
            UpdateService = updateService;
            ConfigManager.Instance.QuickSettingUpdateRequested += InstanceOnQuickSettingUpdateRequested;
            _groupService = groupService;
            ApplicationCommands = applicationCommands;
            GameService = gameService;
            LoginService = loginService;
            _updateLastLoginTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(500), DispatcherPriority.Normal, UpdateCallback,
                Dispatcher.CurrentDispatcher);


            // After a one-second delay, command-line options are applied on the UI thread, because
            // DiscordUsers and the selection are bound to the view.
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    // Index 0 means no choice was given. Otherwise ElementAtOrDefault picks that
                    // stored user, for example 2 selects the third one, and an index past the end
                    // selects null, so connecting then uses the browser flow.
                    if (App.CommandLineOptions.SelectedLoginIndex != 0) {
                        LoginSettings.SelectedDiscordUser = LoginSettings.DiscordUsers.ElementAtOrDefault(App.CommandLineOptions.SelectedLoginIndex);
                    }

                    if (App.CommandLineOptions.IsAutoLogin) {
                        // Started without being awaited; HandleLogin's own try/catch reports any
                        // failure in the status text.
                        CmdConnect();
                    }
                });
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void ClearLoginText()
        {
            LoginStatusText = string.Empty;
        }

        /// <summary>
        /// For an HttpRequestException the inner exception's message is shown instead. That is null
        /// when there is no inner exception, which leaves the status text empty.
        /// </summary>
        public void HandleStatusException(Exception e)
        {
            var statusText = e.Message;
            if (e is HttpRequestException) {
                statusText = e?.InnerException?.Message;
            }

            LoginStatusText = statusText;
        }

        public async Task CmdEnableTestModeCommand()
        {
            LoginSettings.IsTestModeVisible = true;
            LoginSettings.IsTestLogin = !LoginSettings.IsTestLogin;
        }

        public async Task CmdRemoveLoginCommand(object obj)
        {
            ClearUserLogin(obj);
        }

        /// <summary>
        /// Reloads quick-login settings from storage, which drops unsaved in-memory edits, and
        /// clears the selection. With no argument it also removes the previously selected user by
        /// Id. With an argument, as from RemoveLoginCommand, it only clears the selection. It then
        /// saves.
        /// </summary>
        private void ClearUserLogin(object obj = null)
        {
            try {
                Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    // Captured before the reload, because afterwards LoginSettings refers to the
                    // freshly loaded object; the match is therefore done by Id, not by reference.
                    var selectedDiscordUser = LoginSettings.SelectedDiscordUser;
                    ConfigManager.Instance.QuickLoginSettings = ConfigManager.Instance.LoadSettings<QuickLoginSettings>(new QuickLoginSettings());
                    LoginSettings.SelectedDiscordUser = null;

                    if (obj == null && selectedDiscordUser != null) {
                        var discordUsr = LoginSettings.DiscordUsers.FirstOrDefault(o => o.Id == selectedDiscordUser.Id);
                        if (discordUsr != null) {
                            LoginSettings.DiscordUsers.Remove(discordUsr);
                        }
                    }

                    ConfigManager.Instance.SaveSettings(ConfigManager.Instance.QuickLoginSettings);
                });
            } catch (Exception e) {
                _log?.Info(e);
            }
        }

        /// <summary>
        /// Each of these link commands hands an absolute URI to the shell, so the user's default
        /// browser opens the page.
        /// </summary>
        public async Task CmdTwitchLinkCommand()
        {
            Process.Start(new ProcessStartInfo(new Uri("https://www.twitch.tv/examplechannel/videos").AbsoluteUri) {UseShellExecute = true});
        }

        public async Task CmdDiscordLinkCommand()
        {
            Process.Start(new ProcessStartInfo(new Uri("https://discord.com/invite/EXAMPLE").AbsoluteUri) {UseShellExecute = true});
        }
        
        public async Task CmdYoutubeLinkCommand()
        {
            Process.Start(new ProcessStartInfo(new Uri("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID").AbsoluteUri) {UseShellExecute = true});
        }

        #region Connect

        public async Task CmdConnect()
        {
            await HandleLogin(LoginSettings.SelectedDiscordUser);
        }

        private async Task HandleLogin(DiscordUserItemModel discordUser)
        {
            // Second guard against overlapping connects. It covers callers such as command-line
            // auto-login that bypass the command's CanExecute.
            if (LoginService.IsConnecting) {
                return;
            }

            try {
                LoginService.IsConnecting = true;

                // Errors raised inside Request calls that take these options go to the status text
                // and the log instead of being thrown here.
                var options = new AvalonRequestOptions
                {
                    OutException = exception =>
                    {
                        HandleStatusException(exception);
                        _log?.Info(exception);
                    }
                };

                LoginStatusText = string.Empty;
                var httpClientHandler = new HttpClientHandler();
                httpClientHandler.ServerCertificateCustomValidationCallback += (message, certificate2, arg3, arg4) =>
                    arg4 == SslPolicyErrors.None || message?.RequestUri?.IsLoopback == true;
                using var webClient = new HttpClient(httpClientHandler);
                var ipResponse = string.Empty;

                try {
                    var loginUrl = LoginSettings.IsTestLogin ? "127.0.0.1:5003" : App.WelreniaWebsite;
                    var IPUrl = "https://" + loginUrl + "/avalon/";
                    webClient.BaseAddress = new Uri(IPUrl);
                    // GetMachineId runs while this request is being built, so a WMI failure there
                    // also lands in the catch below and triggers the fallback address. The address
                    // is used only when Success is set and Address is not blank.
                    var response = await webClient.Request(new RalvoZa.Controllers.Game.Game.CheckMachineId() {MachineId = GetMachineId()});
                    if (response != null && response.Success && !string.IsNullOrWhiteSpace(response.Address)) {
                        ipResponse = response.Address;
                    } else {
                        throw new Exception("Could not communicate with WebServer");
                    }
                } catch (OperationCanceledException) {
                    throw;
                } catch (Exception e) {
                    _log?.Warn("Error getting Server IP Address... Attempting Default.. " + e.Message);
                    try {
                        // Fallback: the whole text of a fixed file is taken as the address. If
                        // this also fails, ipResponse stays empty and login continues with it.
                        ipResponse = await webClient.GetStringAsync(new Uri("https://cdn.example/ip.txt"));
                    } catch (Exception) {
                        _log?.Warn("Get Default Address failed.. " + e.Message);
                    }
                }

                _loginService.SetAvalonAddress(LoginSettings.IsTestLogin ? "127.0.0.1" : ipResponse.CollapseWhitespace());
                // A stored refresh token lets the user skip the browser; without one, or with no
                // selected user, the OAuth popup is opened.
                if (discordUser != null && !string.IsNullOrWhiteSpace(discordUser.RefreshToken)) {
                    await LoginUsingToken(options, discordUser);
                } else {
                    await LoginUsingDiscord(options);
                }
            } catch (Exception e) {
                HandleStatusException(e);
                _log?.Info(e);
            } finally {
                // LoginUsingDiscord returns as soon as the popup is launched, so IsConnecting is
                // already cleared before the redirect handler runs.
                LoginService.IsConnecting = false;
            }
        }

        /// <summary>
        /// Centres an 850×792 popup on the primary screen's working area by subtracting half its
        /// size. For a 1920×1040 area at 0,0 this gives left 960−425 = 535 and top 520−396 = 124.
        /// </summary>
        private async Task LoginUsingDiscord(AvalonRequestOptions options)
        {
            var authorizeUri =
                "https://discord.com/oauth2/authorize?response_type=code&client_id=YOUR_DISCORD_CLIENT_ID&scope=identify&redirect_uri=https://localhost:44318/signin-discord";
            var xPos = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.X + (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2) - 425;
            var yPos = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Y + (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2) - 396;
            var launchDiscordPopup = $"var popup = window.open('{authorizeUri}','Authorize', 'width=850,height=792,left={xPos},top={yPos}')";

            // A new handler is attached on every browser-login attempt; it runs later, whenever
            // DiscordCodeUriResponded is invoked with the redirect URI.
            DiscordCodeUriResponded += async (uri) =>
            {
                try {
                    // Subtracting the field from itself removes every handler it currently holds,
                    // so no handler attached so far runs again on a later redirect.
                    DiscordCodeUriResponded -= DiscordCodeUriResponded;
                    var queryParms = HttpUtility.ParseQueryString(new Uri(uri).Query);
                    var discordCode = queryParms["code"];
                    // A redirect without a code value is ignored and leaves the status text
                    // unchanged.
                    if (!string.IsNullOrWhiteSpace(discordCode)) {
                        using var cl = _loginService.GetDefaultClient();
                        var resp = await cl.Request(new GetDiscordAccessToken() {DiscordCode = discordCode}, options);
                        if (resp != null && resp.Success) {
                            await HandleSuccessfulAccessToken(resp);
                        } else {
                            // Even on failure, a response that carries a refresh token is stored
                            // by HandleUnsuccessfulLogin. The server's Error, or a generic message
                            // if it is blank, is then shown.
                            await HandleUnsuccessfulLogin(resp);

                            if (string.IsNullOrWhiteSpace(resp?.Error)) {
                                HandleStatusException(new Exception("Server could not retrieve Access Token"));
                            } else {
                                HandleStatusException(new Exception(resp.Error));
                            }
                        }
                    }
                } catch (Exception e) {
                    HandleStatusException(e);
                    _log?.Info(e);
                }
            };

            // The WebView2 environment has to exist before the popup script can run in it.
            await this.View.WebBrowser.TryCreateWebEnvironment();
            await this.View.WebBrowser.CoreWebView2.ExecuteScriptAsync(launchDiscordPopup);
        }

        private async Task LoginUsingToken(AvalonRequestOptions options, DiscordUserItemModel discordUser)
        {
            using var cl = _loginService.GetDefaultClient();
            // Sends the saved refresh token and account Id so the server can issue a new access
            // token without the browser.
            var resp = await cl.Request(new GetDiscordAccessToken() {RefreshToken = discordUser.RefreshToken, DiscordAccountId = discordUser.Id}, options);
            // A null response, or a failure with a blank Error, leaves the status text untouched
            // here; OutException in the options may already have reported it.
            if (resp != null) {
                if (resp.Success) {
                    await HandleSuccessfulAccessToken(resp);
                } else if (!string.IsNullOrWhiteSpace(resp.Error)) {
                    // A failed response that still carries a bearer token keeps the returned
                    // tokens saved for this user.
                    if (!string.IsNullOrWhiteSpace(resp.BearerToken)) {
                        await HandleUnsuccessfulLogin(resp);
                    }

                    LoginStatusText = resp.Error;
                    if (resp.Error == _badAccessTokenDiscord && !LoginSettings.IsTestLogin) {
                        ClearUserLogin();
                    }
                }
            }
        }
        
        /// <summary>
        /// Acts only when the response carries a refresh token. It maps the returned Discord user,
        /// attaches both tokens, selects it and saves the settings. It does not add the user to
        /// DiscordUsers.
        /// </summary>
        private async Task HandleUnsuccessfulLogin(GetDiscordAccessTokenResponse resp)
        {
            if (!string.IsNullOrWhiteSpace(resp?.RefreshToken)) {
                var discordUserItemModel = ServiceStack.AutoMappingUtils.ConvertTo<DiscordUserItemModel>(resp?.DiscordUser);
                if (discordUserItemModel != null) {
                    discordUserItemModel.BearerToken = resp?.BearerToken;
                    discordUserItemModel.RefreshToken = resp?.RefreshToken;
                    if (LoginSettings != null) {
                        LoginSettings.SelectedDiscordUser = discordUserItemModel;
                    }
                }

                ConfigManager.Instance.SaveSettings(ConfigManager.Instance.QuickLoginSettings);
            }
        }

        /// <summary>
        /// Maps the Discord user, reloads the settings, puts the user at the front of DiscordUsers,
        /// selects it, stamps LastLogin, saves, and then runs ExecuteLogin.
        /// </summary>
        private async Task HandleSuccessfulAccessToken(GetDiscordAccessTokenResponse resp)
        {
            var discordUserItemModel = ServiceStack.AutoMappingUtils.ConvertTo<DiscordUserItemModel>(resp?.DiscordUser);
            if (discordUserItemModel != null) {
                discordUserItemModel.BearerToken = resp?.BearerToken;
                discordUserItemModel.RefreshToken = resp?.RefreshToken;
            }

            // Saved before the reload, because reloading restores the stored IsTestLogin value and
            // would undo a toggle made in this session.
            var isTestLogin = LoginSettings.IsTestLogin;

            ConfigManager.Instance.QuickLoginSettings = ConfigManager.Instance.LoadSettings<QuickLoginSettings>(new QuickLoginSettings());
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                var respDiscordUser = resp?.DiscordUser;
                if (respDiscordUser != null) {
                    var discordUsr = LoginSettings.DiscordUsers.FirstOrDefault(o => o.Id == respDiscordUser.Id);
                    if (discordUsr != null) {
                        LoginSettings.DiscordUsers.Remove(discordUsr);
                    }
                }

                // Removing any entry with the same Id first keeps one entry per Discord account,
                // with the most recent login at index 0.
                LoginSettings.DiscordUsers.Insert(0, discordUserItemModel);
            });

            LoginSettings.IsTestLogin = isTestLogin;
            LoginSettings.SelectedDiscordUser = discordUserItemModel;

            if (LoginSettings.SelectedDiscordUser != null) {
                LoginSettings.SelectedDiscordUser.LastLogin = DateTimeOffset.UtcNow;
            }

            ConfigManager.Instance.SaveSettings(ConfigManager.Instance.QuickLoginSettings);
            await ExecuteLogin();
        }

        public async Task ExecuteLogin()
        {
            // The whole sequence runs on a thread pool thread; UI objects are touched only through
            // Dispatcher.Invoke.
            await Task.Run(async () =>
            {
                _loginCts?.Cancel();
                _loginCts = new CancellationTokenSource();
                // Local copy so the later checks use this attempt's source even after another call
                // replaces _loginCts.
                var contextCts = _loginCts;
                LoginStatusText = string.Empty;
                using var client = _loginService.GetDefaultClient();
                try {
                    var loginSettings = LoginService.LoginSettings;
                    // The Discord user Id acts as the username and the Discord bearer token as the
                    // password. A null SelectedDiscordUser throws here and is reported by the
                    // general catch.
                    var loginUsername = loginSettings.SelectedDiscordUser.Id;
                    var getAccountResponse = await (await client.PostAsJsonAsync("auth/gettoken", new ClientUser() {Username = loginUsername, Password = loginSettings.SelectedDiscordUser.BearerToken, MachineId = GetMachineId()}, _loginCts.Token))
                                                 .Content.ReadAsAsync<LoginResponse>(_loginCts.Token);
                    if (getAccountResponse != null) {
                        if (getAccountResponse.Success) {
                            // The token is stored before GetDefaultAuthClient is called, which
                            // suggests that client reads it; the same token is also given to the
                            // chat hub below.
                            LoginService.AvalonBearerToken = getAccountResponse.Token;
                            LoginService.LoginClient = _loginService.GetDefaultAuthClient();
                            await AddRecentUsername(loginUsername);

                            using var loginClient = LoginService.GetDefaultAuthClient();

                            var user = (await loginClient.Request(new Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest.GetUser()))?.User;
                            if (user != null) {
                                var myUser = AutoMappingUtils.ConvertTo<UserItemModel>(user);
                                // Null friend or ignore lists become empty lists, so later code
                                // can enumerate them.
                                myUser.FriendUsers = user?.FriendUsers ?? new List<Guid>();
                                myUser.IgnoredUsers = user?.IgnoredUsers ?? new List<Guid>();
                                myUser.UpdateFields();
                                LoginService.MyUser = myUser;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Resets the shared user list to just this user before
                                    // LoadAccountsUsersGroups refreshes it.
                                    GroupService.Instance.Users.Clear();
                                    GroupService.Instance.Users.Add(myUser);
                                });

                                UpdateQuickLogin(loginUsername);

                                // The chat hub is at the server URI plus "chat". It reconnects by
                                // SignalRRetryPolicy, authenticates with the service token, and
                                // uses the same certificate rule as HandleLogin.
                                LoginService.SignalRChatClient = new HubConnectionBuilder()
                                                                 .WithAutomaticReconnect(new SignalRRetryPolicy())
                                                                 .WithUrl(_loginService.GetServerUri() + "chat", options =>
                                                                 {
                                                                     options.AccessTokenProvider = () => Task.FromResult(getAccountResponse.Token);
                                                                     options.HttpMessageHandlerFactory = SignalROptionsHttpMessageHandlerFactory;
                                                                 })
                                                                 .Build();

                                // The window gets its own SingletonLifetimeManager kept in App, so
                                // a logout close can dispose it. Resolving here builds the window
                                // before the remaining steps run.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    var containerControlledLifetimeManager = new SingletonLifetimeManager();
                                    App.ContainerControlledLifetimeManager = containerControlledLifetimeManager;
                                    App.UnityContainer.RegisterType<MainWindow>(containerControlledLifetimeManager);
                                    var mainWindow = App.UnityContainer.Resolve<MainWindow>(); //Pre-Load Main Window Resources
                                    App.UnityContainer.RegisterInstance(mainWindow);
                                    MainWindow ??= mainWindow;
                                    // Removing before adding keeps exactly one Closed handler when
                                    // a login reuses an existing window.
                                    MainWindow.Closed -= MainWindowOnClosed;
                                    MainWindow.Closed += MainWindowOnClosed;
                                    View.Hide();
                                    View.ShowInTaskbar = false;
                                });

                                // Cancellation checkpoints between stages. A CmdCancel or a newer
                                // ExecuteLogin stops this attempt at the next one.
                                contextCts.Token.ThrowIfCancellationRequested();
                                await LoginService.SignalRChatClient.StartAsync();
                                contextCts.Token.ThrowIfCancellationRequested();
                                await LoadAccountsUsersGroups();
                                // Started without being awaited, so permission loading does not
                                // delay showing the main window.
                                LoginService.UpdatePermissions().ConfigureAwait(false);
                                contextCts.Token.ThrowIfCancellationRequested();
                                await ShowMainGui();
                                contextCts.Token.ThrowIfCancellationRequested();
                                await HandleSuccessfulLogin();
                            }
                        } else if (!string.IsNullOrWhiteSpace(getAccountResponse.Error)) {
                            throw new Exception(getAccountResponse.Error);
                        }
                    }
                } catch (OperationCanceledException operationCanceledException) {
                    // A cancellation raised by this attempt's own token stays silent; one raised
                    // with any other token is shown as a status message.
                    if (operationCanceledException.CancellationToken != contextCts.Token)
                        HandleStatusException(operationCanceledException);
                } catch (Exception e) {
                    HandleStatusException(e);
                    _log?.Info(e);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Brings the login window back when it was hidden but the main window never appeared.
                        if (!View.IsVisible && MainWindow?.IsVisible != true) {
                            View.ShowInTaskbar = true;
                            View.Show();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Queries WMI's Win32_LogicalDisk for the drive and takes the UTF-8 bytes of its
        /// VolumeSerialNumber text. Those bytes go at the start of a 16-byte array, the rest stay
        /// zero, and the array becomes a Guid. It returns Guid.Empty when the property is null. Any
        /// failure is logged and rethrown as a generic "Error obtaining MachineId".
        /// </summary>
        public Guid TryGetVolumeSerial(char driveLetter)
        {
            try {
                var wmiPath = @"win32_logicaldisk.deviceid=""" + driveLetter + @":""";

                using var disk = new ManagementObject(wmiPath);
                if (disk != null) {
                    disk.Get();
                    var sid = disk["VolumeSerialNumber"];
                    if (sid != null) {
                        var bytesSid = sid.ToString().ToUtf8Bytes();
                        var bytes = new byte[16];
                        bytesSid.CopyTo(bytes, 0);
                        return new Guid(bytes);
                    }
                }
            } catch (Exception e) {
                _log.Warn("Failed to get MachineId\r\n" + e.Message);
                throw new Exception("Error obtaining MachineId");
            }
            return Guid.Empty;
        }

        private Guid GetMachineId()
        {
            // Always derived from drive C, so it changes if that volume's serial changes.
            return TryGetVolumeSerial('C');
        }

        private void UpdateQuickLogin(string loginUsername)
        {
            // AddRecentUsername has moved this name to the front of the recent names, which are
            // kept in quicklogin.json.
            ConfigManager.Instance.SaveSettings(ConfigManager.Instance.QuickLoginSettings);
        }

        /// <summary>
        /// Does nothing unless MainWindow is set. The try block covers the whole loop, so one
        /// sub-service that throws stops Login calls for the sub-services after it.
        /// </summary>
        private async Task HandleSuccessfulLogin()
        {
            if (MainWindow != null) {
                var homeViewModel = App.UnityContainer.Resolve<HomeViewModel>();
                homeViewModel.JoinDefaultChatChannel();
                CurrentHomeViewModel = homeViewModel;

                LoginService.Instance.UpdateSignalRConnection();
                try {
                    foreach (var subService in App.UnityContainer.Resolve<List<ISubService>>()) {
                        subService.Login();
                    }
                } catch (Exception e) {
                    _log?.Info(e);
                }
            }
        }

        private async Task LoadAccountsUsersGroups()
        {
            // Run one after another in this order: game accounts, then users, then groups.
            await GameService.GameLoginSettings.CmdRefreshAccountsCommand(true);
            await _groupService.RefreshUsers();
            await _groupService.CmdRefreshGroup();
        }

        private HttpMessageHandler SignalROptionsHttpMessageHandlerFactory(HttpMessageHandler message)
        {
            // Only an HttpClientHandler gets the callback; any other handler type is returned
            // unchanged.
            if (message is HttpClientHandler clientHandler)
                clientHandler.ServerCertificateCustomValidationCallback +=
                    (sender, certificate, chain, sslPolicyErrors) =>
                        sslPolicyErrors == SslPolicyErrors.None || sender?.RequestUri?.IsLoopback == true;
            return message;
        }

        private async Task AddRecentUsername(string loginUsername)
        {
            // Runs on the UI thread because RecentUsernames is an observable collection that
            // supports Move.
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                var indexOf = LoginService.LoginSettings.RecentUsernames.IndexOf(loginUsername);
                // IndexOf is −1 for an absent name, which also enters this branch; a name already
                // at index 0 needs no change.
                if (indexOf != 0) {
                    if (LoginService.LoginSettings.RecentUsernames.Contains(loginUsername)) {
                        LoginService.LoginSettings.RecentUsernames.Move(indexOf, 0);
                    } else {
                        LoginService.LoginSettings.RecentUsernames.Insert(0, loginUsername);
                        // Trims to five entries: with [a,b,c,d,e], adding f inserts it at index 0
                        // and then removes the old e at index 5, leaving [f,a,b,c,d].
                        if (LoginService.LoginSettings.RecentUsernames.Count > 5) {
                            LoginService.LoginSettings.RecentUsernames.RemoveAt(5);
                        }
                    }
                }
            });
        }
        
        private async Task ShowMainGui()
        {
            try {
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    // Both handled modes maximize the window and differ only in IsFullScreen; any
                    // other value leaves the window state as it is.
                    switch (ConfigManager.Instance.ConfigSettings.MiscSettings.LoginWindowStartup) {
                        case ELoginWindowStartup.Normal:
                            MainWindow.WindowState = WindowState.Maximized;
                            MainWindow.Model.IsFullScreen = false;
                            break;
                        case ELoginWindowStartup.Fullscreen:
                            MainWindow.WindowState = WindowState.Maximized;
                            MainWindow.Model.IsFullScreen = true;
                            break;
                    }

                    MainWindow.Show();

                    // Tiles windows of separate instances started with a login index. Index 3
                    // gives offset 2, placing the window at Top 140 and Left 570.
                    if (ConfigManager.Instance.ConfigSettings.MiscSettings.LoginWindowStartup == ELoginWindowStartup.Normal && App.CommandLineOptions.SelectedLoginIndex != 0) {
                        var widthAlt = 285;
                        var heightAlt = 70;
                        var offset = App.CommandLineOptions.SelectedLoginIndex - 1;
                        MainWindow.Top = offset * heightAlt;
                        MainWindow.Left = offset * widthAlt;
                    }

                    // Set last, after the window is shown and positioned.
                    MainWindow.MainControl.IsLoginComplete = true;
                });
            } catch (Exception e) {
                _log?.Info(e);
            }
        }

        private async void MainWindowOnClosed(object sender, EventArgs e)
        {
            // Only a close flagged as a logout tears down the session; any other close is ignored
            // by this handler.
            if (MainWindow?.Model != null && MainWindow.Model.IsLogoutClose) {
                var mainControlViewModel = MainWindow.MainControl?.Model;
                if (mainControlViewModel != null) {
                    mainControlViewModel.IsVideoPopoutVisible = false;
                }

                // The flag is reset before disposal so a later close of a reused model is not
                // taken for a logout.
                MainWindow.Model.IsLogoutClose = false;
                // Disposing the lifetime manager drops the singleton window, so the next login
                // resolves a new MainWindow.
                App.ContainerControlledLifetimeManager?.Dispose();
                MainWindow.Closed -= MainWindowOnClosed;
                MainWindow?.Dispose();
                // Also clears CurrentMainControlViewModel through the MainWindow setter.
                MainWindow = null;
                try {
                    // Sub-service logout errors are swallowed so the login window still comes
                    // back.
                    foreach (var subService in App.UnityContainer.Resolve<List<ISubService>>()) {
                        subService.Logout();
                    }
                } catch (Exception) {
                    // ignored
                }

                View.ShowInTaskbar = true;
                View.GlobalActivate();
                View.Show();
            }
        }

        #endregion

        #region General

        public async Task CmdCancel()
        {
            // Affects only ExecuteLogin. The address lookup and token requests in HandleLogin do
            // not take this token.
            _loginCts?.Cancel();
        }

        #endregion

        #region PropertyChanged

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Timers

        private void InstanceOnQuickSettingUpdateRequested()
        {
            // Raising a change for LoginSettings makes bindings read the property again, which now
            // returns the reloaded settings object.
            OnPropertyChanged(nameof(LoginSettings));
        }

        /// <summary>
        /// Runs every 500 ms. It refreshes the selected user's values and each group user's "Last
        /// online" text. The text is empty when LastLogin is null or DateTimeOffset.MinValue, and
        /// exceptions are logged so the timer keeps running.
        /// </summary>
        private void UpdateCallback(object sender, EventArgs e)
        {
            try {
                LoginSettings?.SelectedDiscordUser?.UpdateValues();


                var utcNow = DateTimeOffset.UtcNow;
                foreach (var userItemModel in _groupService.Users) {
                    var value = utcNow - userItemModel?.LastLogin;
                    if (userItemModel != null) {
                        userItemModel.LastLoginAgo = userItemModel?.LastLogin != null && userItemModel?.LastLogin != DateTimeOffset.MinValue ? $"Last online {value?.PeriodOfTimeOutput()}" : string.Empty;
                    }
                }
            } catch (Exception ex) {
                _log?.Info(ex);
            }
        }

        #endregion
    }
}

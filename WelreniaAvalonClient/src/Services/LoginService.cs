/*
 * Holds the signed-in client's session state and exposes it to the views through change
 * notifications. The constructor wires in the game, subscription and message services, listens to
 * game and user state events, and starts a timer that sends a last-active heartbeat while the user
 * is logged in and has been active recently. Computed flags such as IsPlayVisible or
 * IsArenaOverlayVisible are re-raised from GameServiceOnPropertyChanged,
 * UserItemModelOnStateChanged and the MyUser setter when their inputs change. HTTP requests use a
 * new client per call, built from the address given to SetAvalonAddress or the local test setting,
 * and the caller disposes it. Logout clears user, group, chat and dialog state and disposes the
 * SignalR connection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services.Game;
using Welrenia.Avalon.Client.View.Account;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.View.Login;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Welrenia.Avalon.Communication.DataObject.DTO.Replay;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Prism.Commands;
using Unity;

namespace Welrenia.Avalon.Client.Services
{
    public class LoginService : SubService
    {
        /// <summary>
        /// Logger named after the declaring type, which is found by reflection when the field is
        /// initialized.
        /// </summary>
        private readonly log4net.ILog _log =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ObservableCollection<LoginAccountItemModel> _accounts = new();
        private UserItemModel _myUser;
        /// <summary>
        /// Starts with one item for each EAvalonPermission value, each with only PermissionType
        /// set, so UpdatePermissions fills in every permission's value in place instead of
        /// rebuilding the collection.
        /// </summary>
        private ObservableCollection<UserPermissionItemModel> _permissions = new(
            System.Enum.GetValues(typeof(RalvoZa.Controllers.Group.EAvalonPermission))
                .Cast<RalvoZa.Controllers.Group.EAvalonPermission>().Select(o => new UserPermissionItemModel()
                {
                    PermissionType = o
                }));

        /// <summary>
        /// Host set by SetAvalonAddress; ServerUri and GetDefaultAuthClient read it unless test
        /// login is on.
        /// </summary>
        private string _serverAddress;

        private HubConnection _signalRChatClient;

        private Timer _statusUpdateTimer;
        private Version _version;
        private DelegateCommand _cancelFindingMatchCommand;
        private string _editableName;
        private ObservableCollection<GuildItemModel> _guilds = new();
        private bool _hasPendingDialogs;
        private bool _isCharacterSuggested;
        private bool _isConnecting;
        private bool _isLoggedIn;
        private UserItemModel _lastWhisperer;
        private MessageService _messageService;
        private GuildItemModel _selectedGuild;
        private DelegateCommand _setSpectatingModeCommand;
        private DelegateCommand _setLookingForGroupCommand;
        private int _unreadMessages;
        private ApiUserSettingsItemModel _userSettings = new();
        /// <summary>
        /// A public field, so writing it raises no notification; the status timer compares it with
        /// the current time to decide whether to send a heartbeat, and UpdateSignalRConnection
        /// refreshes it when the hub connects.
        /// </summary>
        public DateTimeOffset LastActive = DateTimeOffset.UtcNow;

        public LoginService(SubscriptionService subscriptionService, GameService gameService,
            MessageService messageService)
        {
            // The static Instance refers to the most recently constructed service, which is how
            // IsReconnectVisible and other code reach it without injection.
            Instance = this;
            SubscriptionService = subscriptionService;
            MessageService = messageService;
            GameService = gameService;
            // Game focus and game open/close changes feed the overlay and reconnect flags through
            // GameServiceOnPropertyChanged.
            GameService.PropertyChanged += GameServiceOnPropertyChanged;
            // The null-conditional gives a null version, rather than an exception, when there is
            // no entry assembly.
            AvalonClientVersion = Assembly.GetEntryAssembly()?.GetName().Version;
            // StateChanged is a static event, so this handler is not tied to one UserItemModel
            // instance.
            UserItemModel.StateChanged += UserItemModelOnStateChanged;

            // The timer first fires 1 second after construction and then every 10 seconds on a
            // thread-pool thread. Worked: if LastActive was 4 seconds ago a heartbeat goes out; at
            // 12 seconds ago none is sent until LastActive is refreshed.
            _statusUpdateTimer = new Timer(state =>
            {
                try
                {
                    // No heartbeats while logged out or inside an arena; a null MyUser counts as
                    // not in an arena.
                    if (IsLoggedIn && MyUser?.InArena != true)
                    {
                        if (DateTimeOffset.UtcNow - LastActive < TimeSpan.FromSeconds(10))
                        {
                            // The returned task is not awaited, so the callback returns before the
                            // request completes.
                            HttpUtil.Request<UpdateLastActiveResponse>(GetDefaultAuthClient(),
                                new UpdateLastActive());
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(10));
        }

        public static LoginService Instance { get; private set; }

        public ObservableCollection<LoginAccountItemModel> Accounts
        {
            get => _accounts;
            set
            {
                if (Equals(value, _accounts)) return;
                _accounts = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sent as the Bearer value of the Authorization header by GetDefaultAuthClient and
        /// GetDefaultWebAuthClient.
        /// </summary>
        public string AvalonBearerToken { get; set; }

        public Version AvalonClientVersion
        {
            get => _version;
            set
            {
                if (value == _version) return;
                _version = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards; it awaits CmdCancelFindingMatchCommand.
        /// </summary>
        public DelegateCommand CancelFindingMatchCommand => _cancelFindingMatchCommand ??= new DelegateCommand(async () =>
        {
            await CmdCancelFindingMatchCommand();
        });

        /// <summary>
        /// Null when no hub connection has been assigned.
        /// </summary>
        public string ConnectionId => _signalRChatClient?.ConnectionId;

        public string EditableName
        {
            get => _editableName;
            set
            {
                if (value == _editableName) return;
                _editableName = value;

                //throws when invalid
                if (!Regex.Match(value, @"^(([A-Z])([a-z]{2,17}))$").Success)
                {
                    throw new System.ComponentModel.DataAnnotations.ValidationException(
                        "'Name' must start upper-case and contain 3-18 alpha non-numeric.");
                }

                // Raised only once the name has passed the pattern check.
                OnPropertyChanged();
            }
        }

        public GameLoginSettings GameLoginSettings => GameService.GameLoginSettings;

        public GameService GameService { get; }

        public ObservableCollection<GuildItemModel> Guilds
        {
            get => _guilds;
            set
            {
                if (Equals(value, _guilds)) return;
                _guilds = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads the ObserverOverride entry filled in by UpdatePermissions; false when the
        /// collection is null, the entry is missing or IsAllow is not true.
        /// </summary>
        public bool HasObserverOverride =>
            UserPermissions?.FirstOrDefault(o => o.PermissionType == RalvoZa.Controllers.Group.EAvalonPermission.ObserverOverride)?.IsAllow == true;

        public bool HasPendingDialogs
        {
            get => _hasPendingDialogs;
            set
            {
                if (value == _hasPendingDialogs) return;
                _hasPendingDialogs = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only while the game view is focused and the user is outside character select, and
        /// then only when test mode is on, the user is in an arena, or spectating.
        /// </summary>
        public bool IsArenaOverlayVisible => GameService.IsGameViewFocused && !IsCharacterSelect && (Config.ConfigManager.Instance.RuntimeSettings.IsTestMode || MyUser?.InArena == true || IsSpectating);

        /// <summary>
        /// Exact comparison with the status text; a null MyUser gives false.
        /// </summary>
        public bool IsCharacterSelect => MyUser?.Status == "Character-Select";

        public bool IsCharacterSuggested
        {
            get => _isCharacterSuggested;
            set
            {
                if (value == _isCharacterSuggested) return;
                _isCharacterSuggested = value;
                OnPropertyChanged();
            }
        }

        public bool IsConnecting
        {
            get => _isConnecting;
            set
            {
                if (value == _isConnecting) return;
                _isConnecting = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set
            {
                if (value == _isLoggedIn) return;
                _isLoggedIn = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Worked: a user with no ArenaId outside character select gives true; in character select
        /// it is true only while GameService.IsWaitingForGameLoaded; any non-empty ArenaId gives
        /// false.
        /// </summary>
        public bool IsPlayVisible => MyUser != null && (MyUser?.ArenaId ?? Guid.Empty) == Guid.Empty && (!IsCharacterSelect || this.GameService.IsWaitingForGameLoaded);

        /// <summary>
        /// Visible if the player is not in the game, but still in an arena.
        /// </summary>
        public bool IsReconnectVisible => MyUser != null && !Instance.GameService.IsGameOpen && (MyUser?.ArenaId ?? System.Guid.Empty) != System.Guid.Empty;

        /// <summary>
        /// A null MyUser gives false, because null == false is false in C#.
        /// </summary>
        public bool IsSetupArea => MyUser?.InArena == false;

        public bool IsSignalRConnected => _signalRChatClient?.State == HubConnectionState.Connected;

        /// <summary>
        /// Also true when no hub connection exists, because a null State differs from both
        /// Connected and Connecting. A connection in the Connecting state makes both this and
        /// IsSignalRConnected false.
        /// </summary>
        public bool IsSignalRDisconnected =>
            _signalRChatClient?.State != HubConnectionState.Connected && _signalRChatClient?.State != HubConnectionState.Connecting;

        /// <summary>
        /// Prefix match, so any status beginning with "Spectating" counts.
        /// </summary>
        public bool IsSpectating => MyUser?.Status != null && MyUser.Status.StartsWith(@"Spectating");

        public UserItemModel LastWhisperer
        {
            get => _lastWhisperer;
            set
            {
                if (Equals(value, _lastWhisperer)) return;
                _lastWhisperer = value;
                OnPropertyChanged();
            }
        }

        public HttpClient LoginClient { get; set; }

        /// <summary>
        /// Read from the quick-login settings held by ConfigManager on every access; no copy is
        /// kept here.
        /// </summary>
        public LoginSettings LoginSettings => ConfigManager.Instance.QuickLoginSettings.LoginSettings;

        public MessageService MessageService
        {
            get => _messageService;
            set
            {
                if (Equals(value, _messageService)) return;
                _messageService = value;
                OnPropertyChanged();
            }
        }

        public int MyPermissions { get; set; }

        public UserItemModel MyUser
        {
            get => _myUser;
            set
            {
                if (Equals(value, _myUser)) return;
                _myUser = value;
                if (value != null)
                {
                    try
                    {
                        // Mirrors the user's name into the editable field; a name that fails the
                        // EditableName pattern throws there and is caught here, so assigning
                        // MyUser still completes.
                        EditableName = value.Name;
                    }
                    catch (Exception ex)
                    {
                    }
                }

                OnPropertyChanged();
                // IsPlayVisible is computed from MyUser, so it is raised along with it.
                OnPropertyChanged(nameof(IsPlayVisible));
            }
        }

        public ObservableCollection<UserPermissionItemModel> UserPermissions
        {
            get => _permissions;
            // Unlike the other setters, this one raises no change notification.
            set => _permissions = value;
        }

        public GuildItemModel SelectedGuild
        {
            get => _selectedGuild;
            set
            {
                if (Equals(value, _selectedGuild)) return;
                _selectedGuild = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand SetSpectatingModeCommand => _setSpectatingModeCommand ??= new DelegateCommand(async () =>
        {
            await SetSpectatingModeCommandAsync();
        });

        public async Task SetSpectatingModeCommandAsync()
        {
            var cl = GetDefaultAuthClient();
            try
            {
                // Toggles relative to the user's current spectating state, so MyUser must be set.
                var isEnabled = !MyUser.IsSpectating;
                await HttpUtil.Request<SetSpectatingModeResponse>(cl, new SetSpectatingMode()
                {
                    IsEnabled = isEnabled
                });

                // The user is marked as spectate host only when spectating is being turned on, and
                // only after the request has returned.
                if (isEnabled)
                {
                    MyUser.IsSpectateHost = true;
                }
            }
            finally
            {
                // GetDefaultAuthClient can return null, which is why disposal is null-conditional.
                cl?.Dispose();
            }
        }

        public DelegateCommand SetLookingForGroupCommand => _setLookingForGroupCommand ??= new DelegateCommand(async () =>
        {
            await CmdSetLookingForGroupCommand();
        });

        public HubConnection SignalRChatClient
        {
            get => _signalRChatClient;
            set
            {
                if (Equals(value, _signalRChatClient)) return;
                _signalRChatClient = value;
                // Assigning null skips this step; a non-null connection makes the subscription
                // service unsubscribe and then subscribe again, in that order.
                if (_signalRChatClient != null)
                {
                    SubscriptionService.UnsubscribeSignalR();
                    SubscriptionService.SubscribeSignalR();
                }

                OnPropertyChanged();
            }
        }

        public SubscriptionService SubscriptionService { get; }

        public int UnreadMessages
        {
            get => _unreadMessages;
            set
            {
                // Negative values are dropped, so decrementing at zero leaves zero: 0 - 1 = -1 is
                // ignored.
                if (value < 0)
                    return;

                if (value == _unreadMessages) return;
                _unreadMessages = value;
                OnPropertyChanged();
            }
        }

        public ApiUserSettingsItemModel UserSettings
        {
            get => _userSettings;
            set
            {
                if (Equals(value, _userSettings)) return;
                _userSettings = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Test login points every URI at the loopback host and makes the client builders'
        /// certificate callbacks return true whatever the SSL policy errors.
        /// </summary>
        private bool IsLocal => LoginSettings?.IsTestLogin ?? false;

        private string ServerUri
        {
            get
            {
                if (IsLocal)
                    return $"https://127.0.0.1:5000/";
                else
                {
                    // Port 5000 on the address from SetAvalonAddress, the same port the local case
                    // uses.
                    return @"https://" + _serverAddress + ":5000/";
                }
            }
        }

        private string WebServerUri
        {
            get
            {
                if (IsLocal)
                    return $"https://127.0.0.1:5003/";
                else
                {
                    // Outside test login, web requests go to the avalon path of the
                    // App.WelreniaWebsite host.
                    return @"https://" + App.WelreniaWebsite + @"/avalon/";
                }
            }
        }

        private void GameServiceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Focus changes are forwarded, since IsArenaOverlayVisible is the only property here
            // that reads IsGameViewFocused; and the game opening or closing, which
            // IsReconnectVisible reads.
            if (e.PropertyName == nameof(GameService.IsGameViewFocused))
            {
                OnPropertyChanged(nameof(IsArenaOverlayVisible));
            }

            if (e.PropertyName == nameof(GameService.IsGameOpen))
                OnPropertyChanged(nameof(IsReconnectVisible));
        }

        #region HTTP Requests

        public async Task UpdatePermissions()
        {
            try
            {
                // The client is disposed when the method leaves the try block; the null check
                // below covers a missing server address.
                using var cl = GetDefaultAuthClient();
                var user = MyUser;
                if (user != null && cl != null)
                {
                    var response = await HttpUtil.Request<RalvoZa.Controllers.Group.GetUserPermissionsResponse>(cl,
                        new RalvoZa.Controllers.Group.GetUserPermissions()
                        {
                            UserId = user.UserId,
                            IncludeEffective = true
                        });
                    // The pattern is false for a null or failed response, which leaves every
                    // permission value as it was.
                    if (response is {Success: true})
                    {
                        //set permissions
                        foreach (var userPermission in UserPermissions)
                        {
                            // Allow is tested before Deny, so a permission present in both flag
                            // sets ends as Deny, and one in neither ends as Unset.
                            var val = EPermissionValue.Unset;
                            // The raw response values are cast to the flag enum so that HasFlag
                            // can test each single permission.
                            if (((RalvoZa.Controllers.Group.EAvalonPermission)response.AllowedPermissions).HasFlag(userPermission.PermissionType)) val = EPermissionValue.Allow;

                            if (((RalvoZa.Controllers.Group.EAvalonPermission)response.DeniedPermissions).HasFlag(userPermission.PermissionType)) val = EPermissionValue.Deny;

                            userPermission.Permission = val;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        public void DecrementUnreadMessages()
        {
            UnreadMessages--;
            try
            {
                // Iterates a ToList copy of the channel list rather than the live collection.
                foreach (var chatChannelItemModel in HomeViewModel.CurrentHomeViewModel.ChatService.ChatChannels
                             .ToList())
                {
                    chatChannelItemModel.UpdateUnread();
                }
            }
            catch (Exception ex)
            {
            }
        }

        public async Task CmdCancelFindingMatchCommand()
        {
            // The finding-match flag is cleared locally before the request is sent, so the view
            // updates even if the request fails.
            App.UnityContainer.Resolve<MainWindowViewModel>().IsFindingMatch = false;
            var cl = GetDefaultAuthClient();
            try
            {
                var response = await HttpUtil.Request<RalvoZa.Controllers.Group.CancelFindMatchResponse>(cl,
                    new RalvoZa.Controllers.Group.CancelFindMatch());
                if (response is {Success: true})
                {
                    Console.WriteLine(@"TEST!");
                }
            }
            finally
            {
                cl?.Dispose();
            }
        }

        public void UpdateSignalRConnection()
        {
            // Re-raises the three properties computed from the hub connection's state.
            OnPropertyChanged(nameof(IsSignalRConnected));
            OnPropertyChanged(nameof(IsSignalRDisconnected));
            OnPropertyChanged(nameof(ConnectionId));
            if (!IsSignalRConnected)
            {
                if (MyUser != null)
                {
                    // Losing the connection clears the admin flag on the current user.
                    MyUser.IsAdmin = false;
                }
            }
            else
            {
                // A fresh connection counts as activity, so the status timer sends heartbeats for
                // the next 10 seconds.
                LastActive = DateTimeOffset.UtcNow;
            }
        }

        #region HTTP Requests

        public async Task CmdSetLookingForGroupCommand()
        {
            var cl = GetDefaultAuthClient();
            try
            {
                // Requests the opposite of the current looking-for-group flag; the response is not
                // used here.
                var response =
                    await HttpUtil.Request<RalvoZa.Controllers.Group.SetLookingForGroupResponse>(cl,
                        new RalvoZa.Controllers.Group.SetLookingForGroup()
                        {
                            IsEnabled = !MyUser.IsLookingForGroup
                        });
            }
            finally
            {
                cl?.Dispose();
            }
        }

        public string GetServerUri()
        {
            return ServerUri;
        }


        public HttpClient GetDefaultWebAuthClient()
        {
            // Each call builds a new handler and client that the caller owns and disposes.
            var handler = new HttpClientHandler();
            // The callback returns true under test login whatever the policy errors; otherwise it
            // returns true only when there are none.
            handler.ServerCertificateCustomValidationCallback += (message, certificate2, arg3, arg4) => IsLocal || arg4 == SslPolicyErrors.None;
            var httpClient = new HttpClient(handler)
            {
                BaseAddress = new Uri(WebServerUri),
                Timeout = TimeSpan.FromSeconds(15),
                DefaultRequestHeaders =
                {
                    {"Authorization", "Bearer " + AvalonBearerToken}
                }
            };

            return httpClient;
        }

        public HttpClient GetDefaultAuthClient()
        {
            // Returns null instead of a client when no server address is set; callers either check
            // for null or dispose with a null-conditional.
            if (!IsLocal && string.IsNullOrWhiteSpace(_serverAddress))
                return null;

            var handler = new HttpClientHandler();
            handler.ServerCertificateCustomValidationCallback += (message, certificate2, arg3, arg4) => IsLocal || arg4 == SslPolicyErrors.None;
            var httpClient = new HttpClient(handler)
            {
                BaseAddress = new Uri(ServerUri),
                Timeout = TimeSpan.FromSeconds(15),
                DefaultRequestHeaders =
                {
                    {"Authorization", "Bearer " + AvalonBearerToken}
                }
            };

            return httpClient;
        }

        public HttpClient GetDefaultClient()
        {
            // Built like GetDefaultAuthClient, but with no Authorization header and no check for
            // an empty address.
            var handler = new HttpClientHandler();
            handler.ServerCertificateCustomValidationCallback += (message, certificate2, arg3, arg4) => IsLocal || arg4 == SslPolicyErrors.None;

            var httpClient = new HttpClient(handler)
            {
                BaseAddress = new Uri(ServerUri),
                Timeout = TimeSpan.FromSeconds(15),
            };

            return httpClient;
        }
        #endregion

        #region ISubService

        public override async void Login()
        {
            // Only sets IsLoggedIn, which lets the status timer start sending heartbeats.
            IsLoggedIn = true;
        }

        public override async void Logout()
        {
            // The counter and login flag are reset first, so the status timer stops sending
            // heartbeats before the user is cleared.
            UnreadMessages = 0;
            IsLoggedIn = false;
            try
            {
                // Setting MyUser to null raises both MyUser and IsPlayVisible.
                MyUser = null;
                UserSettings = null;
                GroupService.Instance?.Groups?.Clear();
                GroupService.Instance?.Users?.Clear();
                await SignalRChatClient.DisposeAsync();
                try
                {
                    // Queued dialog messages are dropped before the dialog view is hidden.
                    App.UnityContainer.Resolve<ModalDialogViewModel>().DialogMessages.Clear();
                    // The one app-wide notice view is taken off the closing window, so the next
                    // login's window can show it.
                    var modalDialogView = App.UnityContainer.Resolve<ModalDialogViewModel>().View;
                    // Invoke with an async lambda returns that lambda's task; awaiting it makes
                    // the dialog hide before the chat channels are cleared.
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        if (Window.GetWindow(modalDialogView) is MetroWindow dialogWindow)
                            await dialogWindow.HideMetroDialogAsync(modalDialogView);
                    });
                }
                catch (Exception ex)
                {
                }

                // Cleared through the UI dispatcher, in the same way as the dialog hiding above.
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    ChatService.Instance.ChatChannels.Clear();
                });
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnGameStart()
        {
        }

        #endregion

        #region

        public string GetAvalonIpAddress()
        {
            return _serverAddress;
        }

        public void SetAvalonAddress(string address)
        {
            // Only stores the address; clients built after this use it, while clients built
            // earlier keep the base address they were given.
            _serverAddress = address;
        }


        /// <summary>
        ///     Toggles the Draft navigation and view.
        /// </summary>
        public void ToggleDraftVisible()
        {
            // A null DraftId counts as no draft and takes the else branch.
            if ((_myUser.DraftId ?? Guid.Empty) != Guid.Empty)
            {
                // The view switch is started and not awaited, so this method returns straight
                // away.
                MainControlViewModel.CurrentMainControlViewModel.ApplicationCommands.CmdSetDraftViewCommand()
                    .ConfigureAwait(false);
            }
            else
            {
                // Leaving the draft clears its cached status and information before switching to
                // the home view.
                _myUser.DraftStatus = null;
                _myUser.DraftInformation = null;
                MainControlViewModel.CurrentMainControlViewModel.CmdSetHomeViewCommand(true).ConfigureAwait(false);
            }
        }

        public void UserItemModelOnStateChanged()
        {
            OnPropertyChanged(nameof(IsSpectating));
            OnPropertyChanged(nameof(IsCharacterSelect));
            OnPropertyChanged(nameof(IsArenaOverlayVisible));
            OnPropertyChanged(nameof(IsSetupArea));
            OnPropertyChanged(nameof(IsPlayVisible));
            OnPropertyChanged(nameof(IsReconnectVisible));
            
            // Macro and equipment views are closed when there is no playable character: in
            // character select, when MyUser has no current character, or when MyUser is null.
            if (IsCharacterSelect || MyUser?.CurrentCharacter == null)
            {
                if (GameService.IsMacroViewOpen)
                    GameService.IsMacroViewOpen = false;
                if (GameService.IsEquipmentViewOpen)
                    GameService.IsEquipmentViewOpen = false;
            }
        }

        #endregion
    }
}

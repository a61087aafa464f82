/*
 * Keeps an observable list of server lobbies and lets the user join one. Login subscribes to the
 * lobby-list view and then loads lobbies through RefreshLobbies. After that, each
 * LobbyStatusUpdated event from SubscriptionService reloads lobbies for the reported id. Joining
 * goes through JoinLobbyCommand, which asks for a password when the lobby has one. It then stores
 * the joined lobby on the LoginService user and notifies the home view model. IsRefreshing keeps
 * refreshes from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using RalvoZa.Controllers.Group;
using RalvoZa.Controllers.Lobby.Lobby;
using ServiceStack;
using System.Collections.ObjectModel;
using System.Linq;
using Welrenia.Avalon.Client.View.Home;
using log4net;
using MahApps.Metro.IconPacks;
using Prism.Commands;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Dialog.Content;

namespace Welrenia.Avalon.Client.Services
{
    public class LobbyService : SubService
    {
        private readonly SubscriptionService _subscriptionService;
        private readonly LoginService _loginService;
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Public Properties

        /// <summary>
        /// RefreshLobbies clears and refills this collection through ThreadUtil.InvokeIfNecessary,
        /// so bound views see each change on the dispatcher thread.
        /// </summary>
        public ObservableCollection<LobbyItemModel> Lobbies { get; set; } =
            new ObservableCollection<LobbyItemModel>();

        /// <summary>
        ///     First public lobby available.
        /// </summary>
        public LobbyItemModel FirstAvailableLobby =>
            Lobbies.FirstOrDefault(o => o?.LobbySettings?.LobbyVisibility == ELobbyVisibility.Public);

        /// <summary>
        /// True only when the user has no current lobby and a public lobby is listed. Nothing here
        /// raises its change notification, so RefreshLobbies raises it by name.
        /// </summary>
        public bool IsAnyPublicLobbyAvailable => _loginService?.MyUser?.CurrentLobby == null && FirstAvailableLobby != null;

        #endregion
        #region Property Changed Members

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                // Returning early on an equal value keeps PropertyChanged from firing when nothing
                // changed.
                if (value == _isRefreshing) return;
                _isRefreshing = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Commands

        private DelegateCommand<object> _joinLobbyCommand;

        /// <summary>
        /// The command is created on first access and then cached. Its parameter goes straight to
        /// CmdJoinLobbyCommand, so a null parameter means the first public lobby.
        /// </summary>
        public DelegateCommand<object> JoinLobbyCommand => _joinLobbyCommand ??= new DelegateCommand<object>(
            async (o) =>
            {
                await CmdJoinLobbyCommand(o);
            });

        #endregion

        #region Constructor

        public LobbyService(SubscriptionService subscriptionService, LoginService loginService)
        {
            _subscriptionService = subscriptionService;
            // From here on, every lobby status update from SubscriptionService triggers a refresh
            // for that lobby id.
            _subscriptionService.LobbyStatusUpdated += SubscriptionServiceOnLobbyStatusUpdated;

            _loginService = loginService;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Acts only when the argument ends up as a LobbyItemModel. Any other value does nothing,
        /// including null when no public lobby exists. Errors are logged as warnings and not
        /// rethrown.
        /// </summary>
        public async Task CmdJoinLobbyCommand(object obj)
        {
            // FirstAvailableLobby can itself be null, which the type check below then skips.
            if (obj == null)
                obj = FirstAvailableLobby;

            try
            {
                if (obj is LobbyItemModel lobby)
                {
                    using var cl = _loginService.GetDefaultAuthClient();
                    var password = string.Empty;
                    // The password stays empty unless the lobby settings carry a non-blank one.
                    if (!string.IsNullOrWhiteSpace(lobby?.LobbySettings?.Password))
                    {
                        // The dialog reports its outcome through callbacks. The
                        // TaskCompletionSource turns affirm into the typed password and decline
                        // into a cancelled task.
                        var tcs = new TaskCompletionSource<string>();
                        var passwordDialogContent = new PasswordDialogContent() { PasswordWatermark = "Lobby Password" };
                        await ApplicationCommands.OpenDialog(new DialogMessageItemModel()
                        {
                            IsShowingDialogCloseButton = false,
                            DeclineAction = () => { tcs.SetCanceled(); },
                            AffirmAction = () => { tcs.SetResult(passwordDialogContent.PasswordResponse); },
                            CustomContent = passwordDialogContent,
                            Icon = new PackIconZondicons() { Kind = PackIconZondiconsKind.Lock },
                            Header = "Enter Lobby Password",
                            Message = $"'{lobby.LobbyName}' is password protected."
                        }, true);
                        // After a decline, this await throws a cancellation exception. No join
                        // request is sent, and the catch below logs it.
                        password = await tcs.Task;
                    }
                    JoinLobbyResponse jResponse = await HttpUtil.Request<JoinLobbyResponse>(cl, new JoinLobby()
                    {
                        LobbyId = lobby.LobbyId,
                        Password = password
                    });
                    // A null or unsuccessful response leaves the user's lobby unchanged and shows
                    // nothing.
                    if (jResponse != null && jResponse.Success)
                    {
                        // The current lobby is set before the home view model is told, so
                        // OnLobbyJoined already sees it.
                        _loginService.MyUser.CurrentLobby = jResponse.Lobby.ConvertTo<LobbyItemModel>();

                        var homeViewModel = HomeViewModel.CurrentHomeViewModel;

                        homeViewModel.OnLobbyJoined();
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
        }

        #endregion
        #region Overriden Members

        /// <summary>
        /// This is async void, so every exception is caught here; otherwise it could not reach the
        /// caller.
        /// </summary>
        public override async void Login()
        {
            try
            {
                await HttpUtil.Request<SubscribeViewResponse>(_loginService.GetDefaultAuthClient(),
                    new SubscribeView() { Subscription = RalvoZa.Controllers.Group.EViewSubscription.LobbyList });
                // The first load passes an empty id list, while status updates pass a single id.
                await RefreshLobbies(new List<Guid>());
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
        }

        public override async void Logout()
        {
        }

        public override void OnGameStart()
        {

        }

        #endregion
        #region Internal Methods

        /// <summary>
        /// Reloads Lobbies for the given ids. If a refresh is already running it returns at once,
        /// so an update arriving during a refresh is dropped.
        /// </summary>
        public async Task RefreshLobbies(List<Guid> guids)
        {
            if (IsRefreshing) return;
            try
            {
                IsRefreshing = true;
                // The request and conversion run on a thread-pool thread; only the collection
                // edits are marshalled back.
                await Task.Run(async () =>
                {
                    using var cl = _loginService.GetDefaultAuthClient();
                    // Make request for lobby list
                    ListLobbiesResponse response = await HttpUtil.Request<ListLobbiesResponse>(cl,
                        new ListLobbies() { Lobbies = guids });
                    // The list is cleared before the response is checked, so a null or failed
                    // response leaves it empty.
                    ThreadUtil.InvokeIfNecessary(() => Lobbies.Clear());

                    if (response != null && response.Success)
                    {
                        var convertedLobbies = response.Lobbies
                            .Select(o => o.ConvertTo<LobbyItemModel>()).ToList();

                        ThreadUtil.InvokeIfNecessary(() =>
                        {
                            Lobbies.AddRange(convertedLobbies);
                            // This swaps the user's current lobby for the refreshed instance with
                            // the same id. If that id is not in the new list it becomes null. For
                            // example, refreshing for lobby A while the user is in lobby B sets
                            // CurrentLobby to null.
                            if (_loginService?.MyUser?.CurrentLobby != null)
                                _loginService.MyUser.CurrentLobby =
                                    convertedLobbies.FirstOrDefault(
                                        o => o.LobbyId == _loginService.MyUser.CurrentLobby.LobbyId);
                        });
                    }
                });
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
            finally
            {
                // Because this is in finally, a failed request cannot leave IsRefreshing stuck at
                // true and block later refreshes.
                IsRefreshing = false;
                // Raised after every refresh, because both the list and the user's current lobby
                // may have changed.
                OnPropertyChanged("IsAnyPublicLobbyAvailable");
            }
        }

        #endregion

        #region Subscription Service Events

        private void SubscriptionServiceOnLobbyStatusUpdated(Guid lobbyId)
        {
            // Guid.Empty is ignored. The returned task is not awaited, so the handler returns at
            // once and RefreshLobbies logs its own failures.
            if (lobbyId != Guid.Empty)
                RefreshLobbies(new List<Guid> { lobbyId }).ConfigureAwait(false);
        }

        #endregion
    }
}

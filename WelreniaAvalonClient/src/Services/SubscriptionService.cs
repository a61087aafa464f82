/*
 * Receives server pushes over the SignalR hub connection that LoginService owns and runs each one
 * on the WPF dispatcher. Each handler either raises a .NET event for view models, updates the
 * shared MyUser state, or opens a dialog whose buttons post HTTP requests back through a client
 * from LoginService. SubscribeSignalR registers every handler plus the connection lifecycle
 * callbacks and keeps the registration handles. UnsubscribeSignalR removes the callbacks and
 * disposes those handles, so the two calls are meant to be paired. When MessageService has SignalR
 * logging on, each incoming message's type, time and serialized length are recorded before it is
 * handled.
 */
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.View;
using Welrenia.Avalon.Client.View.Arena;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Client.View.Game;
using Welrenia.Avalon.Client.View.Group;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.View.Login;
using Welrenia.Avalon.Client.View.Observe;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.DTO.Replay;
using Welrenia.Avalon.Communication.DataObject.SignalR;
using DOL.Controllers;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Unity;
using DialogMessageItemModel = Welrenia.Avalon.Client.View.Dialog.DialogMessageItemModel;
using RalvoZa.Controllers.Lobby.Lobby;
using RalvoZa.Controllers;
using RalvoZa.Controllers.Game.Game;
using RalvoZa.Controllers.Group;
using RalvoZa.Controllers.Group.Group;
using Welrenia.Avalon.Client.Config;
using System.Windows.Controls.Primitives;
using System.Drawing;
using System.Windows.Resources;
using MahApps.Metro.Controls;
using static System.Collections.Specialized.BitVector32;
using System.Net.WebSockets;

namespace Welrenia.Avalon.Client.Services
{
    /// <summary>
    /// Does nothing of its own at login, logout or game start. All work starts when a hub message
    /// arrives after SubscribeSignalR has registered its handlers.
    /// </summary>
    public class SubscriptionService : SubService
    {
        public GameService GameService { get; }
        public MessageService MessageService { get; }

        /// <summary>
        /// Read through the LoginService singleton on every access rather than cached, so handlers
        /// always see whichever user is logged in when the message arrives.
        /// </summary>
        public UserItemModel MyUser => LoginService.Instance.MyUser;

        private static ApiUserSettingsItemModel UserSettings => LoginService.Instance.UserSettings;

        /// <summary>
        /// Re-read from LoginService on each use. Subscribe and unsubscribe therefore act on
        /// whatever connection instance LoginService holds at that moment, and both must see the
        /// same one for the handlers to be removed.
        /// </summary>
        private HubConnection _signalRChatClient => LoginService.Instance.SignalRChatClient;

        private readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Handles returned by HubConnection.On, one per message type. Disposing a handle removes
        /// that handler from the connection. The list is filled only by SubscribeSignalR and
        /// emptied only by UnsubscribeSignalR.
        /// </summary>
        private List<IDisposable> SignalRActions { get; } = new List<IDisposable>();

        /// <summary>
        /// Only stores the collaborators. No hub handler is registered until SubscribeSignalR is
        /// called.
        /// </summary>
        public SubscriptionService(MessageService messageService, GameService gameService)
        {
            MessageService = messageService;
            GameService = gameService;
        }

        public override void Login()
        {
        }

        public override void OnGameStart() { }

        public override void Logout()
        {
        }

        /// <summary>
        /// Ends the session from the client side, as a kick does: the main window logs out, which
        /// logs out every sub-service and shows the login window, and the hub handlers are
        /// removed so no further message is handled. False when that failed.
        /// </summary>
        public bool TryHandleLogout()
        {
            try
            {
                // The logout task is started but not awaited, so the unsubscribe below runs as
                // soon as logout begins, not after it finishes. If no main window view model
                // exists, nothing is logged out, yet handlers are still removed and true is
                // returned.
                MainWindowViewModel.CurrentMainWindowViewModel?.CmdLogout().ConfigureAwait(false);
                UnsubscribeSignalR();
                return true;
            }
            catch (Exception e)
            {
                _log?.Warn(e);
                return false;
            }
        }

        /// <summary>
        /// Running this twice is harmless: removing a delegate that is no longer attached has no
        /// effect, and the second pass finds an empty list. Clearing the list lets a later
        /// SubscribeSignalR start again from nothing.
        /// </summary>
        public void UnsubscribeSignalR()
        {
            _signalRChatClient.Reconnected -= SignalRChatClientOnReconnected;
            // Closed and Reconnecting pass an Exception while Reconnected passes a string. The
            // overloads of SignalRChatClientOnReconnected let one method name serve all three
            // events.
            _signalRChatClient.Closed -= SignalRChatClientOnReconnected;
            _signalRChatClient.Reconnecting -= SignalRChatClientOnReconnected;
            foreach (var signalRAction in SignalRActions)
            {
                signalRAction.Dispose();
            }
            SignalRActions.Clear();
        }


        /// <summary>
        /// Not idempotent. Calling it twice without UnsubscribeSignalR in between registers every
        /// handler twice, and each message is then handled twice.
        /// </summary>
        public void SubscribeSignalR()
        {
            _signalRChatClient.Reconnected += SignalRChatClientOnReconnected;
            _signalRChatClient.Closed += SignalRChatClientOnReconnected;
            _signalRChatClient.Reconnecting += SignalRChatClientOnReconnected;
            // Each entry registers its handler under the full name of the message type. The order
            // of entries has no effect.
            SignalRActions.AddRange(new[]
            {
                Subscribe<SendSpectateCommand>(OnSpectateCommand),
                Subscribe<AvalonPlayerEnteredGame>(OnAvalonPlayerEnteredGame),
                Subscribe<MacroRecorderAbilityUpdate>(OnMacroRecorderAbilityUpdate),
                Subscribe<ToggleRecorderView>(OnToggleRecorderView),
                Subscribe<UserRoleUpdate>(OnUserRoleUpdate),
                Subscribe<AcceptGroupReadyResponse>(OnAcceptGroupReady), //State all Group Members Accepted Group Ready Invite
                Subscribe<AskReadyResponse>(OnAskReady), //Player Turn To Accept Group Ready Invite
                Subscribe<AskGroupReadyResponse>(AskGroupReady),
                Subscribe<AvalonChatMessage>(OnChatMessage),
                Subscribe<BanAvalonUserResponse>(BanAvalonUserResponse),
                Subscribe<CancelFindMatchResponse>(OnCancelFindingMatch),
                Subscribe<CancelArenaReadyResponse>(OnCancelArenaReady),//This is received when another member of your matchmaking group declines or its timeouts
                Subscribe<ClientStatusChange>(OnClientStatusChange),
                Subscribe<ChannelUpdatedEvent>(OnAvalonChatMessage), //General Chat Updates (opening chat for example)
                Subscribe<DeclineGroupReadyResponse>(OnDeclineGroup),
                Subscribe<DraftStatusUpdates>(OnDraftStatusUpdate),
                Subscribe<DraftGameCompleted>(OnDraftGameCompleted),
                Subscribe<FindArenaMatchResponse>(OnFindingMatch), //State Current Matchmaking Information
                Subscribe<FloatingStatusUpdate>(OnFloatingStatusUpdate),
                Subscribe<GetArenaCompletedResponse>(GetArenaCompletedResponse),
                Subscribe<GetAvailableObserverGamesResponse>(OnArenaUpdated),
                Subscribe<GetObserverPlayerDetails>(OnObserverDetails),
                Subscribe<ListLinkedAccountsUpdate>(OnLinkedAccountUpdate),
                Subscribe<StatusArenaUpdates>(OnArenaStatusChanged),
                Subscribe<StatisticArenaUpdates>(OnStatisticArenaUpdates),
                Subscribe<SelectedCharacterChangeRequest>(OnSuggestedCharacterRequest),
                Subscribe<KickLoginRequest>(OnKickRequested),
                Subscribe<UpdateLobbySettingsResponse>(OnLobbyUpdated),
                Subscribe<GroupUpdatedEvent>(OnGroupUpdated),
                Subscribe<RequestJoinGroupResponse>(OnUserRequestJoinGroup),
                Subscribe<Lobby>(OnLobbyStatusUpdate),
                Subscribe<CloseLobbyResponse>(OnCloseLobbyResponse),
                Subscribe<LobbyStatusUpdates>(OnLobbyStatusUpdates),
                Subscribe<AbilityCooldown>(OnAbilityCooldown),
                Subscribe<FlipCoinResponse>(OnFlipCoin),
            });
        }
        
        /// <summary>
        /// Relays the command to SpectateCommandReceived subscribers. Like every handler here, it
        /// runs on the UI thread because Subscribe dispatches it there.
        /// </summary>
        public async void OnSpectateCommand(SendSpectateCommand command)
        {
            SpectateCommandReceived?.Invoke(command);
        }

        public event Action<SendSpectateCommand> SpectateCommandReceived;

        /// <summary>
        /// A closed lobby is reported through the same LobbyStatusUpdated event as a settings
        /// change, carrying only the lobby id. A null message is ignored.
        /// </summary>
        private void OnCloseLobbyResponse(CloseLobbyResponse obj)
        {
            if (obj != null)
            {
                LobbyStatusUpdated?.Invoke(obj.LobbyId);
            }
        }

        private void OnAvalonPlayerEnteredGame(AvalonPlayerEnteredGame obj)
        {
            GameService.GameEntered();
        }

        public event Action<FlipCoinResponse> FlipCoinResponse;
        private void OnFlipCoin(FlipCoinResponse obj)
        {
            this.FlipCoinResponse?.Invoke(obj);
        }

        public event Action<AbilityCooldown> AbilityCooldown;
        private void OnAbilityCooldown(AbilityCooldown obj)
        {
            this.AbilityCooldown?.Invoke(obj);
        }

        /// <summary>
        /// The permission refresh is started and not awaited. If LoginService has no instance,
        /// nothing happens.
        /// </summary>
        private void OnUserRoleUpdate(UserRoleUpdate update)
        {
            LoginService.Instance?.UpdatePermissions()?.ConfigureAwait(false);
        }

        private void OnToggleRecorderView(ToggleRecorderView message)
        {
            // Flips the flag rather than setting it, so two messages in a row leave the macro view
            // as it was.
            GameService.IsMacroViewOpen = !GameService.IsMacroViewOpen;
        }

        public event Action<MacroRecorderAbilityUpdate> MacroRecorderAbilityUpdate;

        private void OnMacroRecorderAbilityUpdate(MacroRecorderAbilityUpdate obj)
        {
            MacroRecorderAbilityUpdate?.Invoke(obj);
        }

        public event Action<FloatingStatusUpdate> FloatingStatusUpdate;
        private void OnFloatingStatusUpdate(FloatingStatusUpdate obj)
        {
            this.FloatingStatusUpdate?.Invoke(obj);
        }

        public event Action<StatisticArenaUpdates> ArenaStatisticUpdate;
        private void OnStatisticArenaUpdates(StatisticArenaUpdates obj)
        {
            this.ArenaStatisticUpdate?.Invoke(obj);
        }
        
        public event Action<GetObserverPlayerDetails> OverlayRefreshRequired;

        private void OnObserverDetails(GetObserverPlayerDetails obj)
        {
            OverlayRefreshRequired?.Invoke(obj);
        }

        public event Action<StatusArenaUpdates> ObserverArenaStatusChanged;


        private void OnArenaStatusChanged(StatusArenaUpdates obj)
        {
            ObserverArenaStatusChanged?.Invoke(obj);
        }

        private async void OnLinkedAccountUpdate(ListLinkedAccountsUpdate obj)
        {
            // The update carries nothing: it says the linked accounts changed, so they are fetched again.
            await GameService.GameLoginSettings.CmdRefreshAccountsCommand(false);
        }

        private void OnLobbyStatusUpdates(LobbyStatusUpdates obj)
        {
            // ServiceStack's ConvertTo copies matching properties by name into a Lobby. The
            // partial update then goes through the same path as a full lobby push.
            OnLobbyStatusUpdate(obj.ConvertTo<Lobby>());
        }

        public event Action<ClientStatusChange> ClientStatusChange;
        private void OnClientStatusChange(ClientStatusChange statusChange)
        {
            ClientStatusChange?.Invoke(statusChange);
        }

        public event Action<ApiAvalonGroup> GroupUpdateRequested;
        private void OnGroupUpdated(GroupUpdatedEvent response)
        {
            // Updates that arrive without a group are dropped and no event is raised.
            if (response.Group != null)
            {
                GroupUpdateRequested?.Invoke(response.Group);
            }
        }

        public event Action<AvalonChatChannel> ChannelLeaveRequested;
        public event Action<AvalonChatChannel> ChannelUpdateRequested;
        private void OnAvalonChatMessage(ChannelUpdatedEvent channelUpdatedEvent)
        {
            // Only ChannelUpdated and LeaveChannel are handled. Other chat events are ignored.
            switch (channelUpdatedEvent.ChatEvent)
            {
                case ESignalRChatEvent.ChannelUpdated:
                    ChannelUpdateRequested?.Invoke(channelUpdatedEvent.Channel);
                    break;
                case ESignalRChatEvent.LeaveChannel:
                    ChannelLeaveRequested?.Invoke(channelUpdatedEvent.Channel);
                    break;
            }
        }

        public event Action WebsocketReconnected;
        /// <summary>
        /// Closed and Reconnecting also land here, not only a finished reconnect. Each of them
        /// refreshes LoginService's connection state and raises WebsocketReconnected.
        /// </summary>
        private Task SignalRChatClientOnReconnected(Exception arg)
        {
            LoginService.Instance.UpdateSignalRConnection();
            WebsocketReconnected?.Invoke();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The string overload serves the Reconnected event and does the same work as the Exception
        /// overload.
        /// </summary>
        private Task SignalRChatClientOnReconnected(string arg)
        {
            LoginService.Instance.UpdateSignalRConnection();
            WebsocketReconnected?.Invoke();
            return Task.CompletedTask;
        }



        private void OnAcceptGroupReady(AcceptGroupReadyResponse response)
        {
            // Acceptance by the group is only logged. No UI or user state changes.
            _log?.Warn(response);
        }
        private void OnDeclineGroup(DeclineGroupReadyResponse response)
        {
            _log?.Warn(response);
            // A blank or whitespace-only message posts nothing. Otherwise the text is shown as a
            // system chat line with Guid.Empty as the sender id.
            if(!string.IsNullOrWhiteSpace(response.Message))
                ChatResponseReceived?.Invoke(Guid.Empty, new ChatMessageItemModel(){MessageType = EChatMessageType.System, Message = response.Message});
        }

        /// <summary>
        /// The first argument is the sender's user id. It is Guid.Empty for system lines such as a
        /// group-ready decline.
        /// </summary>
        public event Action<Guid,ChatMessageItemModel> ChatResponseReceived;

        /// <summary>
        /// Forwards the observable-games list to the observer list view model, but only when one is
        /// currently open. Any exception from the filtering step is caught and dropped.
        /// </summary>
        private async void OnArenaUpdated(GetAvailableObserverGamesResponse resp)
        {
            try
            {
                var observerlist = ObserverListViewModel.CurrentObserverListViewModel;

                if (observerlist is not null)
                    await observerlist.HandleResponseFilter(resp);
            }
            catch (Exception ex)
            {

            }
        }

        private async void OnLobbyUpdated(UpdateLobbySettingsResponse lobby)
        {
            // A settings change raises LobbyStatusUpdated with only the id, so subscribers must
            // fetch or look up the lobby themselves.
            if (lobby != null)
            {
                LobbyStatusUpdated?.Invoke(lobby.LobbyId);
            }
        }

        /// <summary>
        /// Raised for settings changes, closed lobbies, and lobby pushes that have no members left.
        /// </summary>
        public event Action<Guid> LobbyStatusUpdated;

        public event Action<Guid> UserWasBanned;
        /// <summary>
        /// A null message is ignored. Otherwise only the banned user's id is passed on.
        /// </summary>
        private void BanAvalonUserResponse(BanAvalonUserResponse ban)
        {
            if (ban != null)
            {
                UserWasBanned?.Invoke(ban.UserId);
            }
        }

        private void GetArenaCompletedResponse(GetArenaCompletedResponse arenaCompleted)
        {
            // Given an async lambda, Dispatcher.Invoke runs it on the UI thread only up to its
            // first await and returns its task. That task is not awaited here, and the later steps
            // resume on the UI thread.
            Application.Current.Dispatcher.Invoke(async () =>
            {
                try
                {
                    var view = App.UnityContainer.Resolve<RoundCompleteView>();
                    view.Model.ArenaResponse = arenaCompleted;
                    // The result is the last played match with a non-zero id, and the round counts
                    // as final only when that is also the last entry. For [id 5, id 7] both are id
                    // 7, so the audio plays. For [id 5, id 7, null] the result is id 7 but the
                    // latest entry is null, so it does not. An empty list gives null for both,
                    // which also counts as final.
                    var result = arenaCompleted.MatchesPlayed.LastOrDefault(o => o != null && o.MatchId != 0);
                    var latest = arenaCompleted.MatchesPlayed.LastOrDefault();
                    var isFinalRound = ReferenceEquals(result, latest);
                    view.Model.SelectedResult = result;
                    if (isFinalRound)
                    {
                        GameService.TriggerAudioHotkey(EAudioTrigger.Both);
                    }

                    // In popout overlay mode, the observer view's scoreboard is refreshed as well.
                    // A missing scoreboard list is passed on as null.
                    if (ConfigManager.Instance.RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings
                            .IsPopoutOverlay)
                    {
                        var old = App.UnityContainer.Resolve<ObserverView>().Model;
                        await old.LoadScoreboardAsync(arenaCompleted?.Scoreboards?.ToList());
                    }

                    // Every arena completion uses the same duplication key, and
                    // IsReplacingDuplicate is set on it.
                    await ApplicationCommands.OpenDialog(new DialogMessageItemModel()
                    {
                        CustomContent = view, DuplicationKey = "ARENA_COMPLETED_DIALOG", IsBypassArenaDialog = true,
                        IsReplacingDuplicate = true, IsGlobalAlert = true, IsDialogTextShowing = false,
                        IsDialogButtonShowing = false, IsShowingHeader = false, AffirmAction = async () =>
                        {
                            // The user may change SelectedResult in the view, so it is read when
                            // the button is pressed. Nothing opens when no result is selected or
                            // its match id is 0.
                            var id = view.Model.SelectedResult?.MatchId ?? 0;
                            if (view.Model.SelectedResult == null || id == 0) return;

                            await LoadProfileMatchHistory(id);
                        }, DeclineAction = () => { }
                    }, true);
                }
                catch (Exception ex)
                {
                    _log?.Warn(ex.Message);
                }
            });
        }

        /// <summary>
        /// Switches to the home view and loads the profile of the given user, or of the logged-in
        /// user when none is given. Match history is loaded only when the profile view is active,
        /// the id is positive, and the selected menu item's Tag is a HomeView whose selected tab's
        /// Tag is a ProfileView. Otherwise the profile shows without history. With no main control
        /// view model, nothing happens.
        /// </summary>
        public async Task LoadProfileMatchHistory(int resultMatchId, UserItemModel selectedUser = null)
        {
            selectedUser ??= MyUser;

            await Application.Current.Dispatcher.Invoke(async () =>
            {
                var mainControlViewModel = MainControlViewModel.CurrentMainControlViewModel;
                if (mainControlViewModel is not null)
                {
                    await mainControlViewModel.CmdSetHomeViewCommand(true);
                    mainControlViewModel.LoadProfile(selectedUser);
                    if (mainControlViewModel.IsProfileView && resultMatchId > 0 &&
                        mainControlViewModel.SelectedMenuItem is HamburgerMenuItem { Tag: HomeView homeView } &&
                        homeView.Model.SelectedHomeViewItem is MetroTabItem { Tag: ProfileView view })
                        view?.LoadMatchHistory(resultMatchId);
                }
            });
        }

        /// <summary>
        /// Both buttons send their request on a thread-pool task using a fresh authorized client
        /// that is disposed afterwards. On accept, MyUser.IsReady is set once the request has
        /// returned, whatever the response contains.
        /// </summary>
        private async void AskGroupReady(AskGroupReadyResponse response)
        {
            var confirmView = App.UnityContainer.Resolve<AskGroupReadyView>();
            
            await ApplicationCommands.OpenDialog(new DialogMessageItemModel()
            {
                IsGlobalAlert = true,
                IsBypassArenaDialog = false,
                IsShowingDialogCloseButton = false,
                IsShowingMinimizeButton = false,
                IsDialogButtonShowing = false,
                IsDialogTextShowing = true,
                DeclineAction = async () =>
                {
                    await Task.Run(async () =>
                    {
                        using var defaultClient = GetDefaultAuthClient();
                        await HttpUtil.Request<DeclineGroupReadyResponse>(defaultClient,
                            new DeclineGroupReady());
                    });
                },
                AffirmAction = async () => {
                        await Task.Run(async () =>
                        {
                            using var defaultClient = GetDefaultAuthClient();
                            await HttpUtil.Request<AcceptGroupReadyResponse>(defaultClient,
                                new AcceptGroupReady());
                            MyUser.IsReady = true;
                        });

                },
                CustomContent = confirmView,
                Header = "Group Ready Check",
                Icon = new MahApps.Metro.IconPacks.PackIconRPGAwesome(){ Kind = MahApps.Metro.IconPacks.PackIconRPGAwesomeKind.FireFlower },
                Message = response?.Message ?? ""
            });
        }

        /// <summary>
        /// A finished draft game only triggers a scoreboard refresh on the current draft view
        /// model.
        /// </summary>
        private async void OnDraftGameCompleted(DraftGameCompleted obj)
        {
            await DraftViewModel.CurrentDraftViewModel.RefreshScoreboards();
        }


        /// <summary>
        /// A suggestion is shown only when a user is logged in, the game is open, and the user is
        /// not in an arena. The minimized copy is fixed at 90 by 90. The requester's name is looked
        /// up among GroupService users and is left blank when not found. Exceptions are logged at
        /// Info level.
        /// </summary>
        private async void OnSuggestedCharacterRequest(SelectedCharacterChangeRequest changeRequest)
        {
            try
            {
                await ThreadUtil.InvokeIfNecessary(async () =>
                {
                    if (MyUser != null)
                    {
                        var schange = changeRequest.SuggestedCharacter;
                        var myUserInArena = MyUser?.InArena ?? false;

                        if (GameService.IsGameOpen && !myUserInArena)
                        {
                            var min = App.UnityContainer
                                .Resolve<Welrenia.Avalon.Client.View.Dialog.SuggestedDialogMinimizedView>();
                            min.Model.SuggestedCharacter = schange;
                            min.MaxWidth = 90;
                            min.MinWidth = 90;
                            min.MaxHeight = 90;
                            min.MinHeight = 90;

                            var view = App.UnityContainer.Resolve<Welrenia.Avalon.Client.View.Dialog.SuggestedDialogMinimizedView>();
                            view.Model.SuggestedCharacter = schange;
                            var messageItemModel = new DialogMessageItemModel()
                            {
                                AffirmAction = async () =>
                                {
                                    // The arena state is re-read on click, not the value captured
                                    // when the request arrived. The switch is skipped if the
                                    // current character already has the suggested name, ignoring
                                    // case.
                                    if ((MyUser?.InArena ?? false) || 
                                        string.Equals(MyUser.CurrentCharacter?.Name, changeRequest?.SuggestedCharacter?.Name, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        return;
                                    }

                                    // The suggestion is stored on MyUser before the launch command
                                    // runs.
                                    MyUser.SuggestedCharacter = changeRequest.SuggestedCharacter;
                                    await ApplicationCommands.Instance.CmdLaunchGameCommand();
                                }, MinimizeContent = min,
                                CustomContent = view,
                                IsReplacingDuplicate = true,
                                DuplicationKey = "CHARACTERSUGGEST",
                                FontSize = 18,
                                Header = "Character Change Requested",
                                Icon = new MahApps.Metro.IconPacks.PackIconMaterial()
                                { Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.SwapHorizontal },
                                IsDialogTextShowing = true,
                                IsDialogButtonShowing = true,
                                IsNotificationAlert = false,
                                IsShowingMinimizeButton = true,
                                IsShowingDialogCloseButton = true,
                                Message = $"{GroupService.Instance.Users.FirstOrDefault(o => o.UserId == changeRequest.RequestUserId)?.Name} " +
                                          $"has suggested you play '{changeRequest.SuggestedCharacter.Name}' ({(Welrenia.Avalon.Client.Enum.ECharacterClass)changeRequest.SuggestedCharacter.Class})\n" +
                                          "Do you wish to switch now?",
                                IsDeclineButtonVisible = false,
                                IsAcceptButtonVisible = true,
                                IsCancelButtonVisible = true,
                                CancelText = "IGNORE",
                                AcceptText = "SWITCH"
                            };

                            // The fixed key means each new suggestion uses the same duplication
                            // key, with IsReplacingDuplicate set.
                            await ApplicationCommands.OpenDialog(messageItemModel, true);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                _log?.Info(e);
            }
        }

        /// <summary>
        /// Checks the logging flag again, although Subscribe already checks it before calling here.
        /// </summary>
        private void Log(SignalRLogItem obj)
        {
            if (MessageService.IsSignalRLoggingEnabled)
            {
                MessageService.AddSignalRLog(obj);
            }
        }

        private void OnChatMessage(AvalonChatMessage chatMessage)
        {
            if (chatMessage != null)
            {
                //Hide messages from yourself when sent from SignalR
                if (!chatMessage.IsReturnMessage && 
                    chatMessage.MessageType == EChatMessageType.User && 
                    chatMessage.UserId == MyUser.UserId)
                {
                    return;
                }

                //Hide messages from ignored users
                if (chatMessage.UserId != Guid.Empty && MyUser.IgnoredUsers != null && MyUser.IgnoredUsers.Contains(chatMessage.UserId))
                {
                    return;
                }

                // ServiceStack's ConvertTo maps the message onto a chat item model by property
                // name before it is handed to subscribers.
                ChatResponseReceived?.Invoke(chatMessage.UserId, chatMessage.ConvertTo<ChatMessageItemModel>());
            }
        }      
        private void OnKickRequested(KickLoginRequest obj)
        {
            // The logout is awaited before the status text is set, so the kick reason appears on
            // the login window that logout brings up.
            Application.Current.Dispatcher.Invoke(async () =>
            {
                await MainWindowViewModel.CurrentMainWindowViewModel.CmdLogout();
                LoginWindowViewModel.CurrentLoginWindowViewModel.LoginStatusText = obj.Message;
            });
        }


        /// <summary>
        /// A request from a user missing from GroupService.Users is neither shown nor declined.
        /// Because &amp;&amp; binds tighter than ||, the request is declined automatically when the
        /// user is ignored, or is not a friend while the friends-only setting is on. An ignored
        /// friend is declined, while a stranger with the setting off gets the dialog.
        /// </summary>
        private async void OnUserRequestJoinGroup(RequestJoinGroupResponse response)
        {
            var userId = response.UserId;
            var user = GroupService.Instance.Users.FirstOrDefault(o => o.UserId == userId);
            if (user != null)
            {
                if (user.IsIgnored || !user.IsFriend && UserSettings.IsOnlyAcceptInviteFromFriend)
                {
                    using var cl = GetDefaultAuthClient();
                    await HttpUtil.Request<DeclineGroupJoinRequestResponse>(cl, new DeclineGroupJoinRequest()
                    {
                        UserId = userId
                    });
                }
                else
                {
                    var invite = App.UnityContainer.Resolve<InviteDialogView>();
                    invite.Model.UserId = response.UserId;

                    await ApplicationCommands.OpenDialog(new DialogMessageItemModel()
                    {
                        CustomContent = invite,
                        IsDialogButtonShowing = true,
                        Icon = new MahApps.Metro.IconPacks.PackIconMaterial()
                        { Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.AccountPlusOutline },
                        FontSize = 20,
                        Header = $"User Join Group Request",
                        Message = $"'{user.Name}' has requested to join your group.\nDo you accept?",
                        DuplicationKey = $"GROUPJOIN+{user.UserId}",
                        AffirmAction = async () =>
                        {
                            using var cl = GetDefaultAuthClient();
                            await HttpUtil.Request<AcceptGroupJoinRequestResponse>(cl, new AcceptGroupJoinRequest()
                            {
                                UserId = userId
                            });
                        },
                        DeclineAction = async () =>
                        {
                            using var cl = GetDefaultAuthClient();
                            await HttpUtil.Request<DeclineGroupJoinRequestResponse>(cl, new DeclineGroupJoinRequest()
                            {
                                UserId = userId
                            });
                        }
                    }, true);
                }
            }
        }

        /// <summary>
        /// Only updates for the user's own draft are applied. Draft details are fetched when none
        /// are held or they belong to another draft, and a null response clears them. The status
        /// and button visibility are then set on the UI thread, and that call is not awaited.
        /// </summary>
        private async void OnDraftStatusUpdate(DraftStatusUpdates status)
        {
            try
            {
                if (MyUser.DraftId == status.DraftId)
                {
                    if (MyUser.DraftInformation == null || MyUser.DraftInformation.DraftId != status.DraftId)
                    {
                        using var cl = GetDefaultAuthClient();
                        var result = await HttpUtil.Request<GetDraftInformationResponse>(cl, new GetDraftInformation()
                        {
                            DraftId = status.DraftId
                        });

                        MyUser.DraftInformation = result?.DraftInformation;
                    }

                    ThreadUtil.InvokeIfNecessary(() =>
                    {
                        MyUser.DraftStatus = status.DraftStatus;
                        DraftViewModel.CurrentDraftViewModel.UpdateButtonVisibility();
                    });
                }
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
        }

        /// <summary>
        /// Runs on the UI thread and awaits the whole lambda. A lobby with no members only raises
        /// LobbyStatusUpdated and stops there, so no invite is shown for it. An invite appears when
        /// the user is listed as invited to a lobby other than their current one. When the push is
        /// for the current lobby, local state is merged as below.
        /// </summary>
        private async void OnLobbyStatusUpdate(Lobby lobby)
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                try
                {
                    if (lobby != null)
                    {
                        if (MyUser != null)
                        {
                            if (lobby.Members.Count == 0)
                            {
                                LobbyStatusUpdated?.Invoke(lobby.LobbyId);
                                return;
                            }

                            if (lobby.LobbyId != MyUser.CurrentLobby?.LobbyId && lobby.InvitedMembers.Contains(MyUser.UserId))
                            {
                                HandleLobbyInvite(lobby);
                            }

                            if (MyUser.CurrentLobby != null)
                                if (lobby.LobbyId == MyUser.CurrentLobby.LobbyId)
                                {
                                    // Dropped from the member list: the local lobby is cleared and
                                    // the lobby view closed.
                                    if (!lobby.Members.Contains(MyUser.UserId))
                                    {
                                        MyUser.CurrentLobby = null;
                                        HomeViewModel.CurrentHomeViewModel.IsLobbyViewOpen = false;
                                        return;
                                    }

                                    // The local password is captured before the settings may be
                                    // replaced. It is written back only when this user owns the
                                    // lobby, so an owner keeps the password they entered across
                                    // server pushes.
                                    var password = MyUser?.CurrentLobby?.LobbySettings?.Password;
                                    MyUser.CurrentLobby.LobbyOwnerId = lobby.LobbyOwnerId;

                                    //Do not update when editing settings
                                    if (!MyUser.CurrentLobby.IsEditingSettings)
                                    {
                                        MyUser.CurrentLobby.LobbyDiscordSettings = lobby.LobbyDiscordSettings;
                                        MyUser.CurrentLobby.LobbySettings = lobby.LobbySettings;
                                    }

                                    if (MyUser.CurrentLobby.LobbyOwnerId == MyUser.UserId &&
                                        MyUser.CurrentLobby.LobbySettings != null)
                                        MyUser.CurrentLobby.LobbySettings.Password = password;

                                    // The previous item models are captured before the id lists
                                    // are overwritten, so that departed users can be worked out
                                    // afterwards.
                                    var memberBefore = MyUser.CurrentLobby.MemberItemModels;
                                    var invitedBefore = MyUser.CurrentLobby.InvitedMemberItemModels;

                                    MyUser.CurrentLobby.LobbyName = lobby.LobbyName;
                                    MyUser.CurrentLobby.Members = lobby.Members;
                                    MyUser.CurrentLobby.InvitedMembers = lobby.InvitedMembers;
                                    MyUser.CurrentLobby.RedMembers = lobby.RedMembers;
                                    MyUser.CurrentLobby.BlueMembers = lobby.BlueMembers;

                                    // Any previous member or invitee in neither new list is
                                    // treated as removed. For example, if B was a member and C was
                                    // invited, and the push lists only B as a member, then C is
                                    // passed to UpdateValues.
                                    var existing = invitedBefore.Union(memberBefore);
                                    var removed = existing.Where(o => o != null && !lobby.Members.Contains(o.UserId) && !lobby.InvitedMembers.Contains(o.UserId))
                                        .ToList();
                                    MyUser.CurrentLobby.UpdateValues(removed);
                                }
                        }
                    }
                }
                catch (Exception e)
                {
                    _log?.Warn(e.Message);
                }
            });
        }

        /// <summary>
        /// The dialog names the lobby owner, looked up in GroupService.Users, and is keyed by lobby
        /// id. Accepting joins through TryHandleJoinLobby, and declining posts DeclineLobby.
        /// </summary>
        private async void HandleLobbyInvite(Lobby lobby)
        {

            var invite = App.UnityContainer.Resolve<InviteDialogView>();
            invite.Model.UserId = lobby.LobbyOwnerId;
            var userName = GroupService.Instance.Users.FirstOrDefault(o => o.UserId == lobby.LobbyOwnerId)?.Name;
            await ApplicationCommands.OpenDialog(new DialogMessageItemModel()
            {
                Icon = new MahApps.Metro.IconPacks.PackIconOcticons() { Kind = MahApps.Metro.IconPacks.PackIconOcticonsKind.BellFill },
                FontSize = 20,
                CustomContent = invite,
                DuplicationKey = $"INVITELOBBY+{lobby.LobbyId}",
                Message = $"Do you wish to join {userName}'s Lobby?",
                Header = "Lobby Invitation",
                AffirmAction = async () =>
                {
                    await TryHandleJoinLobby(lobby.LobbyId);
                },
                DeclineAction = async () =>
                {
                    using var cl = GetDefaultAuthClient();
                    await HttpUtil.Request<DeclineLobbyResponse>(cl, new DeclineLobby()
                    {
                        LobbyId = lobby.LobbyId,
                    });
                }
            }, true);
        }

        /// <summary>
        /// On a response with a lobby, it becomes the user's current lobby, the lobby view opens
        /// and chat is locked. A null response or null lobby changes nothing, and exceptions are
        /// swallowed.
        /// </summary>
        public async Task TryHandleJoinLobby(Guid lobbyId)
        {
            try
            {
                using var cl = GetDefaultAuthClient();
                var response = await HttpUtil.Request<JoinLobbyResponse>(cl, new JoinLobby()
                {
                    LobbyId = lobbyId,
                });
                if (response?.Lobby != null)
                {
                    MyUser.CurrentLobby = response.Lobby.ConvertTo<LobbyItemModel>();
                    HomeViewModel.CurrentHomeViewModel.IsLobbyViewOpen = true;
                    HomeViewModel.CurrentHomeViewModel.IsChatLocked = true;
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Looks for the ask-ready dialog of the cancelled arena, matched through
        /// DialogMessageCreator, first among the open modal's messages and then in the pending
        /// queue. When found, it is expired at once, selected, and declined through the dialog's
        /// own command. If no modal dialog is open, the pending queue is not searched.
        /// </summary>
        private async void OnCancelArenaReady(CancelArenaReadyResponse socketMessage)
        {
            try
            {
                ThreadUtil.InvokeIfNecessary(async () =>
                {
                    var openDialog = await CurrentDialogAsync();
                    if (openDialog is not null)
                    {
                        var dialog = openDialog.Model.DialogMessages.FirstOrDefault(o =>
                                         o.DialogMessageCreator is AskReadyResponse res &&
                                         res.ArenaId == socketMessage.ArenaId) ??
                                     ApplicationCommands.PendingDialogMessageItemModels.FirstOrDefault(o =>
                                         o.DialogMessageCreator is AskReadyResponse res &&
                                         res.ArenaId == socketMessage.ArenaId);

                        if (dialog is not null)
                        {
                            dialog.Expires = DateTimeOffset.MinValue;
                            openDialog.Model.SelectedDialog = dialog;
                            await openDialog.Model.CmdDeclineCommand(dialog);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                _log?.Info(e);
            }
        }

        /// <summary>
        /// Reached through the main window view model resolved from the container, then its view's
        /// airspace window.
        /// </summary>
        private static async Task<ModalDialogView> CurrentDialogAsync()
        {
            return await GetMainWinVm().View.MainControl.AirspaceView.AirspaceWindow
                .GetCurrentDialogAsync<ModalDialogView>();
        }

        private void OnCancelFindingMatch(object obj)
        {
            GetMainWinVm().IsFindingMatch = false;
        }

        /// <summary>
        /// Resolved from the Unity container on every call rather than kept in a field.
        /// </summary>
        private static MainWindowViewModel GetMainWinVm()
        {
            return App.UnityContainer.Resolve<MainWindowViewModel>();
        }

        /// <summary>
        /// Returns a client from LoginService. Each caller here disposes it with using.
        /// </summary>
        public HttpClient GetDefaultAuthClient()
        {
            return LoginService.Instance.GetDefaultAuthClient();
        }

        private void OnFindingMatch(FindArenaMatchResponse obj)
        {
            var vm = App.UnityContainer.Resolve<MainWindowViewModel>();
            vm.IsFindingMatch = true;
            // The queue settings and the draft flag are taken straight from the server's response.
            vm.CurrentFindingMatchSettings = obj.ArenaSettings;
            vm.IsDraftQueue = obj.IsDraft;
        }



        /// <summary>
        /// Leaves the finding-match state and builds a full and a minimized ready view that share
        /// one dialog item. Storing readyResponse as DialogMessageCreator is what lets
        /// OnCancelArenaReady find this dialog by ArenaId. The key combines ally group, opposing
        /// group and expiry, so a repeat with the same three values replaces the open dialog.
        /// IsConfirmed starts true only when a character is selected and the game is open.
        /// </summary>
        public async void OnAskReady(AskReadyResponse readyResponse)
        {
            ThreadUtil.InvokeIfNecessary(async () =>
            {
                var mainWin = App.UnityContainer.Resolve<MainWindowViewModel>();
                if (mainWin != null)
                    mainWin.IsFindingMatch = false;

                var askView = App.UnityContainer.Resolve<Welrenia.Avalon.Client.View.Arena.AskReadyArenaView>();
                var miniReadyView = App.UnityContainer.Resolve<AskArenaReadyMinimizedView>();
                askView.Model.IsConfirmed = MyUser?.CurrentCharacter != null && GameService.IsGameOpen;
                askView.Model.Expires = readyResponse.Expires;
                askView.Model.AllyGroup = GroupService.Instance.Groups.FirstOrDefault(o => o.GroupId == readyResponse.AllyGroupId);
                askView.Model.OpposingGroup = GroupService.Instance.Groups.FirstOrDefault(o => o.GroupId == readyResponse.OpposingGroupId);

                miniReadyView.Model.Expires = readyResponse.Expires;
                miniReadyView.Model.AllyGroup = GroupService.Instance.Groups.FirstOrDefault(o => o.GroupId == readyResponse.AllyGroupId);
                miniReadyView.Model.OpposingGroup = GroupService.Instance.Groups.FirstOrDefault(o => o.GroupId == readyResponse.OpposingGroupId);

                var dialogItem = new DialogMessageItemModel()
                {
                    Expires = readyResponse.Expires,
                    IsGlobalAlert = true,
                    MinimizeContent = miniReadyView,
                    IsBypassArenaDialog = true,
                    DialogMessageCreator = readyResponse,
                    DuplicationKey = $"{readyResponse.AllyGroupId}+{readyResponse.OpposingGroupId}+{readyResponse.Expires}",
                    IsShowingDialogCloseButton = true,
                    IsShowingMinimizeButton = true,
                    IsDialogButtonShowing = false,
                    IsDialogTextShowing = false,
                    DeclineAction = async () =>
                    {
                        await askView.Model.CmdDecline();
                    },
                    AffirmAction = async () =>
                    {
                       //Do Nothing (The server decides when changes occur at this point)
                    },
                    CustomContent = askView,
                    Header = readyResponse?.DialogHeader ?? "",
                    Icon = new MahApps.Metro.IconPacks.PackIconRPGAwesome(){ Kind = MahApps.Metro.IconPacks.PackIconRPGAwesomeKind.FireFlower },
                    Message = readyResponse?.DialogMessage ?? "",
                    IsReplacingDuplicate = true
                };

                askView.Model.DialogItem = dialogItem;
                miniReadyView.Model.DialogItem = dialogItem;
                await ApplicationCommands.OpenDialog(dialogItem);
            });
        }

        private IDisposable Subscribe<T>(Action<T> action)
        {
            // The hub method name is the message type's full name, so the server must send under
            // that same name. The JSON is serialized only to measure its length, and serialization
            // errors are ignored. The handler is invoked synchronously on the dispatcher, holding
            // the hub callback until it returns or an async handler reaches its first await. With
            // no application dispatcher, the message is dropped.
            return _signalRChatClient.On(typeof(T).ToString(), (Action<T>)(message =>
            {
                var ptype = message.GetType();

                if (MessageService.IsSignalRLoggingEnabled)
                {
                    try
                    {
                        var serializedString = JsonConvert.SerializeObject(message, ConfigManager.IgnoreSerializerErrorSettings);
                        Log(new SignalRLogItem()
                        {
                            MessageType = ptype.Name,
                            Timestamp = DateTimeOffset.UtcNow,
                            MessageLength = serializedString.Length,
                        });
                    }
                    catch (Exception e)
                    {
                        //NO-OP
                    }
                }

                if (Application.Current?.Dispatcher != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        action?.Invoke(message);
                    });
                }
            }));
        }
    }
}

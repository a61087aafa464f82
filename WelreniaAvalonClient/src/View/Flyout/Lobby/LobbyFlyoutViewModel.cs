/*
 * Holds the state behind the lobby flyout: the lobby the user is in, the linked Discord channels
 * for the settings editor, and commands for each lobby action. Each command is built on first read
 * of its property and cached, and wraps an async Cmd method. Most Cmd methods open an
 * authenticated client from LoginService, send one lobby request through HttpUtil and, for some,
 * update the local lobby model when the response reports Success. Settings editing runs in order:
 * CmdEnableSettingsCommand loads channels while CurrentLobby.IsEditingSettings is true, and save
 * or discard then clears that flag. Leave and destroy notify HomeViewModel first and contact the
 * server afterwards on a thread-pool task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using RalvoZa.Controllers.Lobby.Lobby;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Arena;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.View.Home.ChatTemplate;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.DTO.Integration;
using Welrenia.Avalon.Communication.DataObject.SignalR;
using log4net;
using Newtonsoft.Json;
using Prism.Commands;
using ServiceStack;

namespace Welrenia.Avalon.Client.View.Flyout.Lobby
{
    /// <summary>
    /// Raises PropertyChanged for CurrentLobby, LinkedDiscords and SelectedChannel so bound
    /// controls refresh; the other public properties raise no notification.
    /// </summary>
    public class LobbyFlyoutViewModel : INotifyPropertyChanged 
    {
        /// <summary>
        /// Static placeholder named "Default" with an empty GuildId, shared by every instance. It
        /// is the first item of LinkedDiscords and the initial SelectedChannel, and it is re-added
        /// on each reload so the list always keeps at least this entry.
        /// </summary>
        private static readonly LinkedChannel _defaultLinkedChannel = new LinkedChannel()
        {
            Name = "Default", GuildId = "",
        };

        /// <summary>
        /// Logger for this type; catch blocks below log swallowed exceptions at Warn or Info level.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private LobbyItemModel _currentLobby;
        /// <summary>
        /// Starts with only the default entry; CmdEnableSettingsCommand replaces the rest with the
        /// server's channels.
        /// </summary>
        private ObservableCollection<LinkedChannel> _linkedDiscords = new ObservableCollection<LinkedChannel>() { _defaultLinkedChannel };

        private LinkedChannel _selectedChannel = _defaultLinkedChannel;
        private DelegateCommand _destroyLobbyCommand;
        private DelegateCommand _discardSettingChangesCommand;
        private DelegateCommand<object> _enableSettingsCommand;
        private DelegateCommand<object> _joinTeamCommand;
        private DelegateCommand _leaveLobbyCommand;
        private DelegateCommand<object> _removeInviteCommand;
        private DelegateCommand<object> _removeMemberCommand;
        private DelegateCommand _saveSettingChangesCommand;
        private DelegateCommand _shareLobbyCommand;
        private DelegateCommand<object> _startLobbyCommand;
        private DelegateCommand _toggleReadyCommand;

        public LobbyFlyoutViewModel(LoginService loginService, ChatService chatService)
        {
            ChatService = chatService;
            LoginService = loginService;
        }

        public ChatService ChatService { get; }

        /// <summary>
        /// Notifies only when the new value differs by Equals, so assigning the same lobby again
        /// does not refresh bindings. Several commands below read it without a null check.
        /// </summary>
        public LobbyItemModel CurrentLobby
        {
            get => _currentLobby;
            set
            {
                if (Equals(value, _currentLobby)) return;
                _currentLobby = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Prism's DelegateCommand takes a void delegate, so each async lambda runs as async void:
        /// the command returns at the first await and does not wait for the request.
        /// </summary>
        public DelegateCommand DestroyLobbyCommand => _destroyLobbyCommand ?? (_destroyLobbyCommand = new DelegateCommand(
            async () => {await CmdDestroyLobbyCommand(); }));

        public DelegateCommand DiscardSettingChangesCommand => _discardSettingChangesCommand ?? (_discardSettingChangesCommand = new DelegateCommand(
            async () => {await CmdDiscardSettingChangesCommand(); }));

        public DelegateCommand<object> EnableSettingsCommand => _enableSettingsCommand ?? (_enableSettingsCommand = new DelegateCommand<object>(async (o) => {await CmdEnableSettingsCommand(o); }));

        public bool IsPopupVisible { get; set; }

        /// <summary>
        /// Re-entry guard for CmdToggleReadyCommand; it raises no change notification, so bindings
        /// do not see it flip.
        /// </summary>
        public bool IsTogglingReady { get; set; }

        public DelegateCommand<object> JoinTeamCommand => _joinTeamCommand ?? (_joinTeamCommand = new DelegateCommand<object>(
           async (o) => {await CmdJoinTeamCommand(o); }));

        public DelegateCommand LeaveLobbyCommand => _leaveLobbyCommand ?? (_leaveLobbyCommand = new DelegateCommand(
           async () => {await CmdLeaveLobbyCommand(); }));

        public ObservableCollection<LinkedChannel> LinkedDiscords
        {
            get => _linkedDiscords;
            set
            {
                if (Equals(value, _linkedDiscords)) return;
                _linkedDiscords = value;
                OnPropertyChanged();
            }
        }

        public LoginService LoginService { get; }

        public object PopupItem { get; set; }

        public DelegateCommand<object> RemoveInviteCommand => _removeInviteCommand ?? (_removeInviteCommand = new DelegateCommand<object>(
            async (o) => {await CmdRemoveInviteCommand(o); }));

        public DelegateCommand<object> RemoveMemberCommand => _removeMemberCommand ?? (_removeMemberCommand = new DelegateCommand<object>(
            async (o) => {await CmdRemoveMemberCommand(o); }));

        public DelegateCommand SaveSettingChangesCommand => _saveSettingChangesCommand ?? (_saveSettingChangesCommand = new DelegateCommand(
            async () => {await CmdSaveSettingChangesCommand(); }));

        public LinkedChannel SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                if (Equals(value, _selectedChannel)) return;
                _selectedChannel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sharing goes through TaskThrottle.Throttle with a five-second span instead of calling
        /// CmdShareLobbyCommand directly.
        /// </summary>
        public DelegateCommand ShareLobbyCommand => _shareLobbyCommand ?? (_shareLobbyCommand = new DelegateCommand(
            async () =>
            {
                await TaskThrottle.Throttle(CmdShareLobbyCommand, TimeSpan.FromSeconds(5));
            }));

        public DelegateCommand<object> StartLobbyCommand => _startLobbyCommand ?? (_startLobbyCommand = new DelegateCommand<object>(
            async (o) => { await CmdStartLobbyCommand(o); }));

        public DelegateCommand ToggleReadyCommand => _toggleReadyCommand ?? (_toggleReadyCommand = new DelegateCommand(
            async () => {await CmdToggleReadyCommand(); }));

        public LobbyFlyoutView View { get; set; }

        /// <summary>
        /// Acts only when a lobby is loaded and already in edit mode. It reloads LinkedDiscords
        /// with the default entry followed by the server's channels, then restores the earlier
        /// selection by GuildId. Any exception is logged as a warning.
        /// </summary>
        public async Task CmdEnableSettingsCommand(object obj)
        {
            try
            {
                if (CurrentLobby != null && CurrentLobby.IsEditingSettings)
                {
                    // when setting settings discord, grab the async discord channels
                    // need to save previous channel element to re-select if the league has already been set
                    var previouslySelected = SelectedChannel;

                    // Runs on the UI dispatcher because LinkedDiscords is a bound
                    // ObservableCollection. Invoke returns the lambda's Task, and awaiting it
                    // makes the method finish only after the request and the reselection.
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        // Clearing and then re-adding the default keeps "Default" at index 0 after
                        // every reload.
                        LinkedDiscords.Clear();
                        LinkedDiscords.Add(_defaultLinkedChannel);

                        using (var client = LoginService.GetDefaultAuthClient())
                        {
                            var response = await HttpUtil.Request<GetLinkedChannelsResponse>(client, new GetLinkedChannels());
                            if (response?.Channels != null)
                            {
                                foreach (var d in response.Channels)
                                    LinkedDiscords.Add(d);
                            }
                        }

                        if (previouslySelected != null)
                        {
                            // Matches by GuildId, not by reference, because the list now holds the
                            // objects from this response. If the previous selection was Default,
                            // its empty GuildId matches the default entry again. If no channel
                            // shares the GuildId, the selection becomes null.
                            SelectedChannel = LinkedDiscords.FirstOrDefault(o => o.GuildId == previouslySelected.GuildId);
                        }
                        else
                        {
                            // With no earlier selection, the first item is chosen, which is the
                            // default entry.
                            SelectedChannel = LinkedDiscords.FirstOrDefault();
                        }
                    });
                }
            }
            catch (Exception e)
            {
                _log.Warn(e);
            }
        }

        /// <summary>
        /// A second call while a request is in flight returns at once. The finally block clears the
        /// flag whether the request succeeds or throws, and any exception is dropped.
        /// </summary>
        public async Task CmdToggleReadyCommand()
        {
            if (IsTogglingReady)
                return;

            try
            {
                IsTogglingReady = true;
                using (var client = LoginService.GetDefaultAuthClient())
                    await HttpUtil.Request<SetLobbyReadyResponse>(client, new SetLobbyReady());
            }
            catch (Exception)
            {
            }
            finally
            {
                IsTogglingReady = false;
            }
        }

        /// <summary>
        /// Parses the parameter's string form as a team number. A CommandParameter of "2" sends
        /// JoinLobbyTeam with TeamId 2, while a non-numeric value sends nothing. A null parameter
        /// throws in ToString and the exception is dropped. No UserId is set here, unlike
        /// CmdAddTeamMemberCommand, and the response is not read.
        /// </summary>
        public async Task CmdJoinTeamCommand(object obj)
        {
            try
            {
                if (int.TryParse(obj.ToString(), out var team))
                {
                    using (var client = LoginService.GetDefaultAuthClient())
                    {
                        var response = await HttpUtil.Request<JoinLobbyTeamResponse>(client, new JoinLobbyTeam
                        {
                            TeamId = team
                        });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Non-UserItemModel parameters are ignored. The local invite list is changed only when the
        /// server reports Success, and then the user model refreshes its own fields.
        /// </summary>
        public async Task CmdRemoveInviteCommand(object obj)
        {
            try
            {
                if (obj is UserItemModel user)
                {
                    using (var client = LoginService.GetDefaultAuthClient())
                    {
                        var response = await HttpUtil.Request<RemoveLobbyInviteResponse>(client, new RemoveLobbyInvite
                        {
                            UserId = user.UserId
                        });
                        if (response != null && response.Success)
                        {
                            CurrentLobby.InvitedMembers.Remove(user.UserId);
                            user.UpdateFields();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Info(e);
            }
        }

        /// <summary>
        /// Two-stage removal. A user on the red or blue team gets only a RemoveFromLobbyTeam
        /// request, and the method returns. Any other user gets RemoveFromLobby and, on Success, is
        /// dropped from CurrentLobby.Members. For example, a user in RedMembers stays in the lobby,
        /// while a user in neither team is removed from it.
        /// </summary>
        public async Task CmdRemoveMemberCommand(object obj)
        {
            try
            {
                if (obj is UserItemModel user)
                {
                    using (var client = LoginService.GetDefaultAuthClient())
                    {
                        // currentlobby should always be not null when accessing here
                        // if the lobby does have teams and the player is in a team
                        // we should just remove them from the team and keep them in the lobby
                        // otherwise, remove them from the lobby entirely
                        if (CurrentLobby != null)
                        {
                            if ((CurrentLobby.RedMembers.Contains(user.UserId) || 
                                CurrentLobby.BlueMembers.Contains(user.UserId)))
                            {
                                await HttpUtil.Request<RemoveFromLobbyTeamResponse>(client, new RemoveFromLobbyTeam
                                {
                                    UserId = user.UserId
                                });

                                return;
                            }
                        }

                        {
                            // Also reached directly when CurrentLobby is null; the local Members
                            // update is then skipped.
                            var response = await HttpUtil.Request<RemoveFromLobbyResponse>(client, new RemoveFromLobby
                            {
                                UserId = user.UserId
                            });
                            if (response != null && response.Success && CurrentLobby != null)
                            {
                                CurrentLobby.Members.Remove(user.UserId);
                            }
                        }   
                    }
                }
            }
            catch (Exception e)
            {
                _log.Info(e);
            }
        }

        /// <summary>
        /// Does nothing without a lobby. The whole CurrentLobby is sent as the new settings. There
        /// is no catch here, and the response is not read.
        /// </summary>
        public async Task CmdSaveSettingChangesCommand()
        {
            if (CurrentLobby != null)
            {
                // set this early so that we don't update the webview modal more than once on resaving settings
                CurrentLobby.IsEditingSettings = false;
                using(var client = LoginService.GetDefaultAuthClient())
                {            
                    // ConvertTo, from ServiceStack, maps same-named properties onto the server
                    // Lobby DTO. The type name is fully qualified because inside this namespace a
                    // bare Lobby resolves to the enclosing namespace segment.
                    var lobby = CurrentLobby.ConvertTo<RalvoZa.Controllers.Lobby.Lobby.Lobby>();
                    await HttpUtil.Request<UpdateLobbySettingsResponse>(client, new UpdateLobbySettings
                    {
                        Lobby = lobby
                    });
                }
            }
        }

        /// <summary>
        /// Exits edit mode and then triggers a refresh through the static
        /// LobbyListViewModel.CurrentLobbyFlyoutViewModel with a null argument. No copy of the
        /// previous settings is kept here, and CurrentLobby must be non-null.
        /// </summary>
        public async Task CmdDiscardSettingChangesCommand()
        {
            // revert ui changes
            CurrentLobby.IsEditingSettings = false;
            await LobbyListViewModel.CurrentLobbyFlyoutViewModel.CmdRefreshLobbiesCommand(null);
        }

        public async Task CmdDestroyLobbyCommand()
        {
            // Captured before OnLeaveLobby so the lobby id is still at hand for the close request,
            // whatever leaving does to CurrentLobby.
            var lobby = CurrentLobby;
            HomeViewModel.CurrentHomeViewModel.OnLeaveLobby();

            // Runs on a thread-pool task, and the close request is skipped when there was no
            // lobby.
            await Task.Run(async () =>
            {
                using (var client = LoginService.GetDefaultAuthClient())
                {
                    if (lobby != null) await HttpUtil.Request<CloseLobbyResponse>(client, new CloseLobby { LobbyId = lobby.LobbyId });
                }
            });
        }

        /// <summary>
        /// Order matters: the home view is notified, then after a 250 ms delay the user's
        /// CurrentLobby is cleared locally, and only then is RemoveFromLobby sent for the user's
        /// own id.
        /// </summary>
        public async Task CmdLeaveLobbyCommand()
        {
            HomeViewModel.CurrentHomeViewModel.OnLeaveLobby();

            await Task.Run(async () =>
            {
                await Task.Delay(250);

                // this is meant to smooth out any automatic refreshes that happen after a user leaves a lobby on the front end
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    // Marshalled to the dispatcher because this code runs on a thread-pool task.
                    // It writes through LoginService.Instance, while the request below uses the
                    // injected LoginService.
                    LoginService.Instance.MyUser.CurrentLobby = null;
                });

                using (var client = LoginService.GetDefaultAuthClient())
                {
                    await HttpUtil.Request<RemoveFromLobbyResponse>(client, new RemoveFromLobby { UserId = LoginService.MyUser.UserId });
                }
            });
        }

        /// <summary>
        /// Sends StartLobby. On Success it joins the returned draft, and switches the main view to
        /// the draft only when that join also succeeds. On failure it shows the error in the status
        /// flyout. A null response does nothing.
        /// </summary>
        public async Task CmdStartLobbyCommand(object obj)
        {
            using (var client = LoginService.GetDefaultAuthClient())
            {
                var response = await HttpUtil.Request<StartLobbyResponse>(client, new StartLobby());
                if (response != null)
                {
                    if (response.Success)
                    {
                        // jump right into joining the draft - this will blank out a lot of settings
                        // which is fine, it's either going to put all of your main settings to the 
                        // draft or the server settings to the draft
                        var joinDraftResponse = await HttpUtil.Request<JoinDraftResponse>(client, new JoinDraft
                        {
                            DraftId = response.DraftId
                        });

                        if (joinDraftResponse?.Success == true)
                            await MainControlViewModel.CurrentMainControlViewModel.ApplicationCommands.CmdSetDraftViewCommand();
                    }
                    else
                    {
                        // Needs View to be set. A null ErrorMessage falls back to "Error Starting
                        // Lobby".
                        View.StatusMessageFlyoutView.Model.StatusMessage = response?.ErrorMessage ?? "Error Starting Lobby";
                    }
                }
            }
        }

        /// <summary>
        /// Posts a message with empty text to the home view's selected channel and attaches a
        /// lobby-invite object carrying CurrentLobby.LobbyId at index 0. Any exception, including
        /// one from a null CurrentLobby, is dropped.
        /// </summary>
        public async Task CmdShareLobbyCommand()
        {
            try
            {
                // setup the chat to send a joinLobby UniqueObject to the server

                var currentChannelModel = HomeViewModel.CurrentHomeViewModel.SelectedChannel;

                var msgModel = ChatService.GetChatMessage("", currentChannelModel);

                var feature = new UniqueChatObjectItemModel
                {
                    DisplayName = "Join Lobby",
                    Action = EChatMessageAction.LobbyInvite,
                    Id = (int)EChatUniqueObjectId.LobbyKey,
                    UniqueId = CurrentLobby.LobbyId,
                    Index = 0
                };

                // The item model is mapped to the wire type ChatMessageObject with ConvertTo
                // before sending.
                msgModel.UniqueChatObject = feature.ConvertTo<ChatMessageObject>();

                ChatService.SendMessage(msgModel, currentChannelModel);
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the value equals the field by the default
        /// comparer. Otherwise it assigns the value, raises PropertyChanged for the caller's
        /// property name and returns true.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Works only for the lobby owner. It sends JoinLobbyTeam naming another user and team i,
        /// while non-owners send nothing. The response is not read, and exceptions are logged as
        /// warnings.
        /// </summary>
        public async Task CmdAddTeamMemberCommand(UserItemModel user, int i)
        {
            try
            {
                if (LoginService.MyUser.IsLobbyOwner)
                {
                    using (var client = LoginService.GetDefaultAuthClient())
                    {
                        var response = await HttpUtil.Request<JoinLobbyTeamResponse>(client, new JoinLobbyTeam
                        {
                            UserId = user.UserId,
                            TeamId = i
                        });
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
        }

    }
}

/*
 * Backs the home screen of a WPF client. It builds a sorted, grouped and live-filtered view over
 * GroupService.Users for the friends list, attaches handlers to SubscriptionService, GameService
 * and the friend-list filtering options, and exposes Prism commands that send user, group, lobby
 * and profile requests through an authenticated client from LoginService. Chat messages and
 * channel updates pushed by SubscriptionService are applied to ChatService.ChatChannels on the UI
 * dispatcher, which creates whisper or group channels and routes each message to one channel or to
 * several. The constructor publishes the instance in a static property that other code reads.
 * Dispose removes exactly the handlers that the constructor's Subscribe call added, so the two
 * lists must stay paired.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Client.Services;
using log4net;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Regions;
using MahApps.Metro.Controls;
using RalvoZa.Controllers.Group;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.View.Flyout.Lobby;
using Welrenia.Avalon.Client.View.Classes;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Client.View.Account;
using DOL.Controllers;
using ServiceStack;
using RalvoZa.Controllers.Game;
using RalvoZa.Controllers.Game.Game;
using RalvoZa.Controllers.Lobby;
using RalvoZa.Controllers.Lobby.Lobby;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.View.Arena;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Welrenia.Avalon.Communication.DataObject.DTO.Replay;
using Welrenia.Avalon.Communication.DataObject.Web;
using System.Windows.Shell;
using System.Windows.Controls;
using Unity;

namespace Welrenia.Avalon.Client.View.Home
{
    /// <summary>
    /// Implements Prism's IRegionMemberLifetime with KeepAlive fixed to false, and ISupportHistory
    /// through HistoryIndex, which reads and writes SelectedHomeViewIndex directly. Many commands
    /// dereference View, LoginService.MyUser or GroupService.MyGroup without checks, so they assume
    /// a logged-in user and an attached view.
    /// </summary>
    public class HomeViewModel : INotifyPropertyChanged, IDisposable, IRegionMemberLifetime, ISupportHistory
    {
        /// <summary>
        /// The logger is named after the declaring type. It is used only in catch blocks: warnings
        /// for the name save and the scoreboard refresh, info for the friend, ignore and
        /// channel-update paths.
        /// </summary>
        readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Assigned at the start of every constructor call, so it always points at the most
        /// recently built instance. CmdViewLastGameSummary goes through it rather than through
        /// this.
        /// </summary>
        public static HomeViewModel CurrentHomeViewModel { get; private set; }
        /// <summary>
        /// Static, yet rebuilt by each constructor call with the same name and id. It is read by
        /// JoinDefaultChatChannel and, for whisper channels, as the source of earlier private
        /// messages in ChatServiceOnChannelUpdateRequested.
        /// </summary>
        private static ChatChannelItemModel _defaultChannel;
        private ChatChannelItemModel _defaultStreamChannel;
        /// <summary>
        /// Holds the IsChatLocked value from the moment a lobby was joined so OnLeaveLobby can put
        /// it back. It is a plain field and raises no change notification.
        /// </summary>
        public bool PreviousChatLock = false;
        private DelegateCommand<object> _addFriendCommand;
        private DelegateCommand<object> _banUserCommand;
        private DelegateCommand _cancelAllInvite;
        private DelegateCommand<object> _cancelInvite;
        private DelegateCommand _clearFilterTextCommand;
        private DelegateCommand<object> _closeTabCommand;
        private DelegateCommand _editProfileNameCommand;
        private CollectionViewSource _friendsViewSource;
        private GameService _gameService;
        /// <summary>
        /// Position in RecentGameHistory shown on the home screen; RefreshHomeScoreboards sets it
        /// back to 0 after every reload.
        /// </summary>
        private int _homeGameHistoryIndex;
        private DelegateCommand<object> _ignoreUserCommand;
        private DelegateCommand<object> _inviteCommand;
        private DelegateCommand<object> _inviteLobbyCommand;
        private bool _isChatFlyoutOpen;
        private bool _isChatLocked;
        private bool _isEditingProfileName;
        /// <summary>
        /// Sent as the ForceInvite flag with both RequestJoinGroup and InviteLobby requests.
        /// </summary>
        private bool _isForceInviteEnabled = false;
        private bool _isLobbyViewOpen;
        private DelegateCommand<object> _joinLobbyCommand;
        private DelegateCommand _jumpToBrowseLobbiesCommand;
        private DelegateCommand _readyCheckCommand;
        /// <summary>
        /// Created at field initialisation because the constructor subscribes to its
        /// FilterViewRefreshRequest event, which would throw on a null instance.
        /// </summary>
        private FriendSearchFilterOptions _friendSearchFilterOptions = new FriendSearchFilterOptions();
        private DelegateCommand<object> _kickGroupCommand;
        private DelegateCommand<object> _kickUserToLoginCommand;
        private DelegateCommand<object> _manageUserCommand;
        private Uri _matchWebUri;
        private Uri _observerWebUri;
        private Uri _profileWebUri;
        private DelegateCommand<object> _removeFriendCommand;
        private DelegateCommand<object> _requestJoinGroupCommand;
        private DelegateCommand _saveNameCommand;
        private DelegateCommand<object> _selectChatChannel;
        private ChatChannelItemModel _selectedChannel;
        private int _selectedHomeViewIndex;
        private object _selectedHomeViewItem;
        private DelegateCommand<object> _setGroupLeaderCommand;
        private DelegateCommand<object> _startWhisperCommand;
        private DelegateCommand _stateBackward;
        private DelegateCommand _stateForward;
        private DelegateCommand _testCommand;
        private bool _isFriendsVisible = true;
        private DelegateCommand _toggleFriends;
        private DelegateCommand<object> _unbanUserCommand;
        private DelegateCommand<object> _unignoreUserCommand;
        private DelegateCommand _updateAvatarCommand;
        private HomeView _view;
        /// <summary>
        /// Filled by RefreshHomeScoreboards, which asks the web service for at most 5 scoreboards.
        /// It is cleared and refilled in place, so bindings keep the same collection.
        /// </summary>
        private ObservableCollection<LegacyScoreboardItemModel> _recentGameHistory = new ObservableCollection<LegacyScoreboardItemModel>();
        private DelegateCommand<object> _viewLastGameSummary;
        private DelegateCommand<object> _joinSpectateCommand;

        /// <summary>
        /// Every EUserConnectionStatus value in the order Enum.GetValues returns them.
        /// UserCategorySorter uses it to turn a group name string back into an enum value.
        /// </summary>
        private static readonly List<EUserConnectionStatus> ConnectionStatuses = System.Enum.GetValues(typeof(EUserConnectionStatus)).OfType<EUserConnectionStatus>().ToList();

        /// <summary>
        /// The services are stored first. All dispatcher-bound setup then runs through a blocking
        /// Dispatcher.Invoke, because a CollectionViewSource is a DependencyObject and must be
        /// created and configured on the UI thread. When the constructor returns, the friends view,
        /// both default channels and all event subscriptions are therefore in place, whichever
        /// thread resolved the view model.
        /// </summary>
        public HomeViewModel(ApplicationCommands applicationCommands, GameService gameService, SubscriptionService subscriptionService, LoginService loginService, GroupService groupService, ChatService chatService)
        {
            CurrentHomeViewModel = this;
            ApplicationCommands = applicationCommands;
            ChatService = chatService;
            GroupService = groupService;
            LoginService = loginService;
            GameService = gameService;
            SubscriptionService = subscriptionService;
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Sort keys apply in order: UserCategory ascending, IsMyGroupLeader descending,
                // optionally LastLogin descending, then Name ascending. For example, two ungrouped
                // users in the same category compare by LastLogin first, most recent on top, and
                // fall back to Name only on a tie or when last-online ordering is off.
                FriendsViewSource = new CollectionViewSource { Source = GroupService.Users };
                FriendsViewSource.SortDescriptions.Add(new SortDescription(nameof(UserItemModel.UserCategory), ListSortDirection.Ascending));
                FriendsViewSource.SortDescriptions.Add(new SortDescription(nameof(UserItemModel.IsMyGroupLeader), ListSortDirection.Descending));
                // FriendListFilteringOptions is null when the config has no runtime settings, and
                // the ?? true then includes LastLogin. This puts LastLogin at index 2, the same
                // slot that FriendListFilteringOptionsOnFriendListRefreshRequired inserts into
                // later.
                if (FriendListFilteringOptions?.IsOrderingByLastOnline ?? true)
                    FriendsViewSource.SortDescriptions.Add(new SortDescription(nameof(UserItemModel.LastLogin), ListSortDirection.Descending));
                FriendsViewSource.SortDescriptions.Add(new SortDescription(nameof(UserItemModel.Name), ListSortDirection.Ascending));
                // Grouping by UserCategory produces the category sections of the friends list.
                FriendsViewSource.GroupDescriptions.Add(new PropertyGroupDescription(nameof(UserItemModel.UserCategory)));
                // Live sorting and grouping react only to UserCategory. A change to LastLogin,
                // Name or IsMyGroupLeader on an existing row therefore does not move it until the
                // view is refreshed.
                FriendsViewSource.LiveSortingProperties.Add(nameof(UserItemModel.UserCategory));
                FriendsViewSource.LiveGroupingProperties.Add(nameof(UserItemModel.UserCategory));
                // Each property listed for live filtering makes WPF rerun
                // FriendsViewSourceOnFilter for that item when the item raises a change for it, so
                // a user joining a group or logging in can appear or disappear without a full
                // refresh.
                FriendsViewSource.LiveFilteringProperties.Add(nameof(UserItemModel.IsGrouped));

                FriendsViewSource.LiveFilteringProperties.Add(nameof(UserItemModel.IsGroupedWithPlayers));
                FriendsViewSource.LiveFilteringProperties.Add(nameof(UserItemModel.LastLoginAgo));
                FriendsViewSource.LiveFilteringProperties.Add(nameof(UserItemModel.UserCategory));
                FriendsViewSource.LiveFilteringProperties.Add(nameof(UserItemModel.UserConnectionStatus));
                FriendsViewSource.LiveFilteringProperties.Add(nameof(UserItemModel.IsFriend));
                FriendsViewSource.LiveFilteringProperties.Add(nameof(UserItemModel.IsLeader));
                FriendsViewSource.LiveFilteringProperties.Add(nameof(UserItemModel.Group));
                FriendsViewSource.LiveFilteringProperties.Add(nameof(UserItemModel.GroupId));
                // The filter handler is attached before live shaping is switched on, so the first
                // evaluation already applies it.
                FriendsViewSource.Filter += FriendsViewSourceOnFilter;
                FriendsViewSource.IsLiveFilteringRequested = true;
                FriendsViewSource.IsLiveGroupingRequested = true;
                FriendsViewSource.IsLiveSortingRequested = true;
                // Explicit refreshes requested by the search options, such as a changed search
                // text, rebuild the whole view through ControlUtil.RefreshView instead of relying
                // on live filtering.
                FriendSearchFilterOptions.FilterViewRefreshRequest += FriendSearchFilterOptionsOnFilterViewRefreshRequest;

                // Both fixed channels are built from the AvalonChatChannel id constants.
                // JoinDefaultChatChannel joins exactly these two.
                _defaultChannel = new ChatChannelItemModel()
                {
                    ChannelName = "Welrenia",
                    ChannelId = AvalonChatChannel.AvalonWelreniaChannelId
                };

                _defaultStreamChannel = new ChatChannelItemModel()
                {
                    ChannelName = "Stream",
                    ChannelId = AvalonChatChannel.AvalonWelreniaStreamChannelId
                };

                // Runs inside the dispatcher block after FriendsViewSource exists, because the
                // refresh handler it attaches sorts that view and would fail on null.
                Subscribe();
            });
        }

        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;

        public ApplicationCommands ApplicationCommands { get; set; }

        public ChatService ChatService { get; set; }

        public GroupService GroupService { get; set; }

        public LoginService LoginService { get; set; }

        /// <summary>
        /// Get-only and set only by the constructor. Subscribe and Unsubscribe must see the same
        /// instance for the handlers to be removed.
        /// </summary>
        public SubscriptionService SubscriptionService { get; }

        /// <summary>
        /// Its handler is attached and removed through Subscribe and Unsubscribe, so the service
        /// should be swapped through this setter only while no subscription is active.
        /// </summary>
        public GameService GameService
        {
            get => _gameService;
            set
            {
                _gameService = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads the static current main view model on every access instead of keeping a reference,
        /// so it follows whichever main view model was built last.
        /// </summary>
        public MainControlViewModel MainControlViewModel => MainControlViewModel.CurrentMainControlViewModel;

        /// <summary>
        /// Set from outside. CmdStartWhisperCommand, CmdCancelAllInvite and the chat flyout focus
        /// logic read controls from it and need it to be set first.
        /// </summary>
        public HomeView View
        {
            get => _view;
            set
            {
                if (Equals(value, _view)) return;
                _view = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the DataContext of the element stored in the selected tab's Tag, but only when
        /// that DataContext implements IConnectedHomeView; otherwise it returns null. The
        /// SelectedHomeViewItem setter raises its change notification.
        /// </summary>
        public IConnectedHomeView ConnectedHomeView
        {
            get
            {
                if (SelectedHomeViewItem is MetroTabItem tabItem && tabItem.Tag is FrameworkElement element && element.DataContext is IConnectedHomeView connectedHomeView)
                {
                    return connectedHomeView;
                }

                return null;
            }
        }

        /// <summary>
        /// Reads LoginService.MyUser each time and needs MyUser to be non-null.
        /// </summary>
        public bool IsAdmin => LoginService.MyUser.IsAdmin;

        /// <summary>
        /// When the flyout opens, the chat text box is focused after a short delay. Its whole text
        /// is selected unless something is already selected or the text starts with '/'. For
        /// example, "hello" is selected so the next keystroke replaces it, while "/w name " keeps
        /// the caret so a started command can be completed. Closing the flyout only stores the
        /// value.
        /// </summary>
        public bool IsChatFlyoutOpen
        {
            get => _isChatFlyoutOpen;
            set
            {
                if (value == _isChatFlyoutOpen) return;
                _isChatFlyoutOpen = value;
                OnPropertyChanged();
                if (value)
                {
                    try
                    {
                        Task.Run(async () =>
                        {
                            // The 200 ms wait runs on a pool thread, and the focus work is then
                            // queued with InvokeAsync, so the setter returns without blocking the
                            // UI thread.
                            await Task.Delay(200);
                            Application.Current.Dispatcher.InvokeAsync(async () =>
                            {
                                if (View.HomeChatTextBox != null)
                                {
                                    View.HomeChatTextBox.Focus();
                                    if (View.HomeChatTextBox.SelectionLength == 0 && !View.HomeChatTextBox.Text.StartsWith('/'))
                                    {
                                        View.HomeChatTextBox.SelectAll();
                                    }
                                }
                            });
                        });
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Locking the chat also forces the flyout open through IsChatFlyoutOpen. Unlocking leaves
        /// the flyout in whatever state it is in.
        /// </summary>
        public bool IsChatLocked
        {
            get => _isChatLocked;
            set
            {
                if (value == _isChatLocked) return;
                _isChatLocked = value;
                if (value)
                {
                    IsChatFlyoutOpen = true;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when the selected home tab is a MetroTabItem whose Tag is a ClassView.
        /// </summary>
        public bool IsClassView => SelectedHomeViewItem is MetroTabItem tabItem && tabItem.Tag is ClassView;

        public bool IsEditingProfileName
        {
            get => _isEditingProfileName;
            set
            {
                if (value == _isEditingProfileName) return;
                _isEditingProfileName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Bound to a toggle and read by the group and lobby invite requests.
        /// </summary>
        public bool IsForceInviteEnabled
        {
            get => _isForceInviteEnabled;
            set
            {
                if (value == _isForceInviteEnabled) return;
                _isForceInviteEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Flipped by CmdToggleFriends; the setter raises a change only when the value really
        /// changes.
        /// </summary>
        public bool IsFriendsVisible
        {
            get => _isFriendsVisible;
            set
            {
                if (_isFriendsVisible != value)
                {
                    _isFriendsVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Wrapped in Dispatcher.Invoke because it reads a MetroTabItem's Tag, which requires the
        /// UI thread. Background code such as the chat handlers can read it safely, and on the UI
        /// thread Invoke runs the check inline.
        /// </summary>
        public bool IsLobbyListView => Application.Current.Dispatcher.Invoke(() => SelectedHomeViewItem is MetroTabItem tabItem && tabItem.Tag is LobbyListView);

        /// <summary>
        /// Set true by OnLobbyJoined and false by OnLeaveLobby.
        /// </summary>
        public bool IsLobbyViewOpen
        {
            get => _isLobbyViewOpen;
            set
            {
                if (value == _isLobbyViewOpen) return;
                _isLobbyViewOpen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Depends on MainControlViewModel.ViewMode. The tab setters raise its change notification
        /// so bindings recheck it when the home tab changes.
        /// </summary>
        public bool IsProfileView => MainControlViewModel.ViewMode == EHomeViewMode.Profile;

        /// <summary>
        /// An index of -1 is the WPF selector convention for no selected tab, which is when the web
        /// view is shown.
        /// </summary>
        public bool IsWebViewVisible => SelectedHomeViewIndex == -1;

        public int HomeGameHistoryIndex
        {
            get => _homeGameHistoryIndex;
            set
            {
                if (value == _homeGameHistoryIndex) return;
                _homeGameHistoryIndex = value;
                OnPropertyChanged();
            }
        }

        public Uri MatchWebUri
        {
            get => _matchWebUri;
            set
            {
                if (Equals(value, _matchWebUri)) return;
                _matchWebUri = value;
                OnPropertyChanged();
            }
        }

        public Uri ObserverWebUri
        {
            get => _observerWebUri;
            set
            {
                if (Equals(value, _observerWebUri)) return;
                _observerWebUri = value;
                OnPropertyChanged();
            }
        }

        public Uri ProfileWebUri
        {
            get => _profileWebUri;
            set
            {
                if (Equals(value, _profileWebUri)) return;
                _profileWebUri = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// RefreshHomeScoreboards changes the contents in place. This setter raises a change only
        /// when a different collection instance is assigned.
        /// </summary>
        public ObservableCollection<LegacyScoreboardItemModel> RecentGameHistory
        {
            get => _recentGameHistory;
            set
            {
                if (Equals(value, _recentGameHistory)) return;
                _recentGameHistory = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set by CmdSelectChatChannel, by the leave handler when it moves away from a closing
        /// channel, and when a new non-stream channel is created.
        /// </summary>
        public ChatChannelItemModel SelectedChannel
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
        /// Changing the index also raises the three properties derived from the selected tab,
        /// because their getters read the selection and would otherwise show stale values.
        /// </summary>
        public int SelectedHomeViewIndex
        {
            get => _selectedHomeViewIndex;
            set
            {
                if (value == _selectedHomeViewIndex) return;
                _selectedHomeViewIndex = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsWebViewVisible));
                OnPropertyChanged(nameof(IsLobbyListView));
                OnPropertyChanged(nameof(IsProfileView));
            }
        }

        /// <summary>
        /// Besides raising the derived properties, selecting any home tab marks the home hamburger
        /// entry in the main menu once the main view exists. Code that jumps to a home tab from
        /// elsewhere, such as CmdViewLastGameSummary, therefore updates the menu too.
        /// </summary>
        public object SelectedHomeViewItem
        {
            get => _selectedHomeViewItem;
            set
            {
                if (Equals(value, _selectedHomeViewItem)) return;
                _selectedHomeViewItem = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsLobbyListView));
                OnPropertyChanged(nameof(IsProfileView));
                if (MainControlViewModel.View != null)
                {
                    MainControlViewModel.SelectedMenuItem = MainControlViewModel.View.HomeHamburgerItem;
                }
                OnPropertyChanged(nameof(ConnectedHomeView));
            }
        }

        /// <summary>
        /// With false, Prism removes this view from its region when it is deactivated instead of
        /// keeping it alive.
        /// </summary>
        public bool KeepAlive
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Lets the history mechanism save and restore the selected home tab by index.
        /// </summary>
        public int HistoryIndex
        {
            get
            {
                return SelectedHomeViewIndex;
            }
            set
            {
                SelectedHomeViewIndex = value;
            }
        }

        /// <summary>
        /// Like every command here, it is created on first access and cached in its backing field,
        /// so bindings always get the same DelegateCommand instance.
        /// </summary>
        public DelegateCommand<object> JoinSpectateCommand => _joinSpectateCommand ?? (_joinSpectateCommand = new DelegateCommand<object>(async (o) => { await JoinSpectateCommandAsync(o); }));

        /// <summary>
        /// Only a UserItemModel parameter sends a JoinSpectateMode request for that user's id; any
        /// other parameter does nothing. The response is not inspected, and the client is disposed
        /// when the method ends through the using declaration.
        /// </summary>
        public async Task JoinSpectateCommandAsync(object obj)
        {
            if (obj is UserItemModel user)
            {
                using var cl = LoginService.GetDefaultAuthClient();

                await HttpUtil.Request<JoinSpectateModeResponse>(cl, new JoinSpectateMode { UserId = user.UserId });
            }
        }

        public DelegateCommand ClearFilterTextCommand => _clearFilterTextCommand ?? (_clearFilterTextCommand = new DelegateCommand(async () => await CmdClearFilterTextCommand()));

        /// <summary>
        /// Only empties FilterText; any refresh of the list comes from the filter options object
        /// itself.
        /// </summary>
        public async Task CmdClearFilterTextCommand()
        {
            FriendSearchFilterOptions.FilterText = string.Empty;
        }

        public DelegateCommand UpdateAvatarCommand => _updateAvatarCommand ?? (_updateAvatarCommand = new DelegateCommand(async () => await CmdUpdateAvatarCommand()));

        /// <summary>
        /// Lets the user pick a file, loads it as an image, re-encodes it to PNG in memory whatever
        /// the source format was, and uploads the bytes as the current user's avatar. The friends
        /// list is refreshed only when the server reports success. A cancelled dialog sends
        /// nothing, and any exception, such as a file that is not an image, ends the method
        /// silently.
        /// </summary>
        public async Task CmdUpdateAvatarCommand()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();

                if (openFileDialog.ShowDialog() == true)
                {
                    var image = System.Drawing.Image.FromFile(openFileDialog.FileName);
                    // Size.IsEmpty is true only for a 0 by 0 image, so any image with a real size
                    // is uploaded.
                    if (!image.Size.IsEmpty)
                    {
                        using (var ms = new System.IO.MemoryStream())
                        {
                            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                            byte[] imageBytes = ms.ToArray();

                            using (var cl = LoginService.GetDefaultAuthClient())
                            {
                                var response = await HttpUtil.Request<UpdateUserDetailsResponse>(cl,
                                    new UpdateUserDetails { ImageBytes = imageBytes, UserId = LoginService.MyUser.UserId });
                                if (response != null && response.Success)
                                {
                                    await RefreshFriends();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Removes the same seven handlers that Subscribe adds, in the same order; it is called
        /// only from Dispose.
        /// </summary>
        private void Unsubscribe()
        {
            FriendListFilteringOptions.FriendListRefreshRequired -= FriendListFilteringOptionsOnFriendListRefreshRequired;
            GameService.IsQueuedChanged -= IsQueuedChanged;
            SubscriptionService.ChatResponseReceived -= ChatServiceOnChatResponseReceived;
            SubscriptionService.ChannelUpdateRequested -= ChatServiceOnChannelUpdateRequested;
            SubscriptionService.ChannelLeaveRequested -= SubscriptionServiceOnChannelLeaveRequested;
            SubscriptionService.WebsocketReconnected -= SubscriptionServiceOnWebsocketReconnected;
            SubscriptionService.UserWasBanned -= SubscriptionServiceOnUserWasBanned;
        }

        /// <summary>
        /// Attaches the handlers for filtering option changes, queue state and the push events from
        /// SubscriptionService. It runs once, from the constructor, on the UI thread.
        /// </summary>
        private void Subscribe()
        {
            FriendListFilteringOptions.FriendListRefreshRequired += FriendListFilteringOptionsOnFriendListRefreshRequired;
            GameService.IsQueuedChanged += IsQueuedChanged;
            SubscriptionService.ChatResponseReceived += ChatServiceOnChatResponseReceived;
            SubscriptionService.ChannelUpdateRequested += ChatServiceOnChannelUpdateRequested;
            SubscriptionService.ChannelLeaveRequested += SubscriptionServiceOnChannelLeaveRequested;
            SubscriptionService.WebsocketReconnected += SubscriptionServiceOnWebsocketReconnected;
            SubscriptionService.UserWasBanned += SubscriptionServiceOnUserWasBanned;
        }

        /// <summary>
        /// Can run only while the current user is grouped; a missing LoginService or MyUser counts
        /// as not grouped. ObservesProperty makes Prism recheck CanExecute whenever
        /// LoginService.MyUser.IsGrouped raises a change.
        /// </summary>
        public DelegateCommand ReadyCheckCommand => _readyCheckCommand ?? (_readyCheckCommand = new DelegateCommand(async () => await CmdReadyCheckCommand(), () => LoginService?.MyUser?.IsGrouped ?? false).ObservesProperty<bool?>(() => LoginService.MyUser.IsGrouped));

        public async Task CmdReadyCheckCommand()
        {
            // Resolves LoginService from the Unity container instead of using the injected
            // property. It sends an AskGroupReady request with no fields set and ignores the
            // response.
            var client = App.UnityContainer.Resolve<LoginService>().GetDefaultAuthClient();
            var response = await HttpUtil.Request<AskGroupReadyResponse>(client, new AskGroupReady());
        }

        public DelegateCommand CancelAllInvite => _cancelAllInvite ?? (_cancelAllInvite = new DelegateCommand(async () => await CmdCancelAllInvite()));

        public DelegateCommand<object> UnbanUserCommand => _unbanUserCommand ?? (_unbanUserCommand = new DelegateCommand<object>(async (o) => { await CmdUnbanUserCommand(o); }));
        /// <summary>
        /// Sends UnbanAvalonUser for the given user's id; the response is not inspected and
        /// non-user parameters are ignored.
        /// </summary>
        public async Task CmdUnbanUserCommand(object obj)
        {
            if (obj is UserItemModel user)
            {
                using (var cl = LoginService.GetDefaultAuthClient())
                {
                    var response = await HttpUtil.Request<UnbanAvalonUserResponse>(cl, new UnbanAvalonUser() { UserId = user.UserId });
                }
            }
        }


        public DelegateCommand<object> BanUserCommand => _banUserCommand ?? (_banUserCommand = new DelegateCommand<object>(async (o) => { await CmdBanUserCommand(o); }));
        /// <summary>
        /// Sends BanAvalonUser for the given user's id. Any reaction in the client, such as
        /// clearing that user's messages, arrives later through SubscriptionServiceOnUserWasBanned.
        /// </summary>
        public async Task CmdBanUserCommand(object obj)
        {
            if (obj is UserItemModel user)
            {
                using (var cl = LoginService.GetDefaultAuthClient())
                {
                    var response = await HttpUtil.Request<BanAvalonUserResponse>(cl, new BanAvalonUser() { UserId = user.UserId });
                }
            }
        }

        public DelegateCommand EditProfileNameCommand => _editProfileNameCommand ?? (_editProfileNameCommand = new DelegateCommand(async () => await CmdEditProfileNameCommand()));
        /// <summary>
        /// Only enters edit mode; through ObservesProperty this also enables SaveNameCommand.
        /// </summary>
        public async Task CmdEditProfileNameCommand()
        {
            IsEditingProfileName = true;
        }

        /// <summary>
        /// Executable only while IsEditingProfileName is true, and rechecked whenever that property
        /// raises a change.
        /// </summary>
        public DelegateCommand SaveNameCommand => _saveNameCommand ?? (_saveNameCommand = new DelegateCommand(async () => await CmdSaveNameCommand(), () => IsEditingProfileName).ObservesProperty(() => IsEditingProfileName));

        /// <summary>
        /// Leaves edit mode first, which also disables SaveNameCommand, and then sends
        /// LoginService.EditableName as the new name. Only an explicit failure, a non-null response
        /// with Success false, resets EditableName to MyUser.Name; a null response keeps the typed
        /// text. The friends list is refreshed after any response, and exceptions are logged as
        /// warnings.
        /// </summary>
        public async Task CmdSaveNameCommand()
        {
            try
            {
                IsEditingProfileName = false;
                using (var cl = LoginService.GetDefaultAuthClient())
                {
                    var response = await HttpUtil.Request<UpdateUserDetailsResponse>(cl, new UpdateUserDetails() { Name = LoginService.EditableName });
                    if (response != null && !response.Success)
                    {
                        LoginService.EditableName = LoginService.MyUser.Name;
                    }
                    await RefreshFriends();
                }
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
        }

        public DelegateCommand<object> RequestJoinGroupCommand => _requestJoinGroupCommand ?? (_requestJoinGroupCommand = new DelegateCommand<object>(async (o) => { await CmdRequestJoinGroupCommand(o); }));
        /// <summary>
        /// Asks to join the target user's group by GroupId, sending Guid.Empty when the user has no
        /// group id, and passes the force-invite toggle. The response is not inspected.
        /// </summary>
        public async Task CmdRequestJoinGroupCommand(object obj)
        {
            if (obj is UserItemModel user)
            {
                using (var cl = LoginService.GetDefaultAuthClient())
                {
                    var response = await HttpUtil.Request<RequestJoinGroupResponse>(cl, new RequestJoinGroup()
                    {
                        GroupId = user?.GroupId ?? Guid.Empty,
                        ForceInvite = IsForceInviteEnabled
                    });
                }
            }

        }

        public DelegateCommand<object> JoinLobbyCommand => _joinLobbyCommand ?? (_joinLobbyCommand = new DelegateCommand<object>(async (o) => { await CmdJoinLobbyCommand(o); }));
        /// <summary>
        /// Hands the target user's LobbyId to SubscriptionService.TryHandleJoinLobby, which carries
        /// out the join.
        /// </summary>
        public async Task CmdJoinLobbyCommand(object obj)
        {
            if (obj is UserItemModel user)
            {
                await SubscriptionService.TryHandleJoinLobby(user.LobbyId);
            }
        }

        public DelegateCommand<object> InviteLobbyCommand => _inviteLobbyCommand ?? (_inviteLobbyCommand = new DelegateCommand<object>(async (o) => { await CmdInviteLobbyCommand(o); }));
        /// <summary>
        /// Invites the target user to the current lobby with the force-invite toggle. The row's
        /// fields are refreshed whenever any response arrives, without checking Success.
        /// </summary>
        public async Task CmdInviteLobbyCommand(object obj)
        {
            if (obj is UserItemModel user)
            {
                using (var cl = LoginService.GetDefaultAuthClient())
                {
                    var response = await HttpUtil.Request<InviteLobbyResponse>(cl, new InviteLobby()
                    {
                        UserId = user.UserId,
                        ForceInvite = IsForceInviteEnabled
                    });

                    if (response != null)
                    {
                        user.UpdateFields();
                    }
                }
            }
        }

        public DelegateCommand JumpToBrowseLobbiesCommand => _jumpToBrowseLobbiesCommand ?? (_jumpToBrowseLobbiesCommand = new DelegateCommand(async () => await CmdJumpToBrowseLobbiesCommand()));
        /// <summary>
        /// Collapses the play button and switches to the home tab at position 4. That index must
        /// match the tab order in the home view; the index setter then updates IsLobbyListView and
        /// the other derived properties.
        /// </summary>
        public async Task CmdJumpToBrowseLobbiesCommand()
        {
            GameService.IsPlayButtonExpanded = false;
            SelectedHomeViewIndex = 4;
        }

        /// <summary>
        /// Joins the two fixed channels built in the constructor. It is also called after every
        /// websocket reconnect so the default channels are joined again.
        /// </summary>
        public void JoinDefaultChatChannel()
        {
            ChatService.JoinChannelById(_defaultChannel.ChannelId);
            ChatService.JoinChannelById(_defaultStreamChannel.ChannelId);
        }

        public DelegateCommand<object> ViewLastGameSummary => _viewLastGameSummary ?? (_viewLastGameSummary = new DelegateCommand<object>(async (o) => { await CmdViewLastGameSummary(o); }));

        /// <summary>
        /// Switches the main window to the home view, selects the profile tab, and shows the
        /// current user's profile. After a fixed one-second wait it sets the chosen scoreboard on
        /// the ProfileViewModel resolved from the container and loads that match's history.
        /// Dispatcher.Invoke with an async lambda returns the inner Task, so awaiting it makes this
        /// method finish only after the match history load has completed.
        /// </summary>
        public async Task CmdViewLastGameSummary(object obj)
        {
            if (obj is LegacyScoreboardItemModel scoreboard)
            {
                var mainControlViewModel = MainControlViewModel.CurrentMainControlViewModel;
                await mainControlViewModel.CmdSetHomeViewCommand(true);
                HomeViewModel.CurrentHomeViewModel.SelectedHomeViewItem = mainControlViewModel.View.ProfileTabItem;
                mainControlViewModel.SelectedProfileUser = LoginService.MyUser;

                var profileView = App.UnityContainer.Resolve<ProfileViewModel>();
                await Task.Delay(1000);
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    profileView.SelectedGameHistory = scoreboard;
                    await profileView.CmdLoadMatchHistoryCommand(scoreboard.MatchId);
                });
            }
        }

        /// <summary>
        /// Does nothing when the user has no ArenaNickname. Otherwise it requests up to 5 recent
        /// scoreboards through the web client, then clears and refills RecentGameHistory on the UI
        /// thread and resets the shown index to 0. A null response, or one without scoreboards,
        /// leaves the history empty. Any exception, including a failed request, is logged as a
        /// warning and the old history stays.
        /// </summary>
        public async Task RefreshHomeScoreboards()
        {
            try
            {
                await Task.Run(async () =>
                {
                    using (var webCl = LoginService.GetDefaultWebAuthClient())
                    {
                        var arenaNickname = LoginService?.MyUser?.ArenaNickname;
                        if (arenaNickname != null)
                        {
                            var scoreboards = await HttpUtil.Request<GetScoreboardsResponse>(webCl, new GetScoreboards()
                            {
                                ResultLimit = 5,
                                ArenaNickname = arenaNickname
                            });

                            // Application.Current can be null while the application shuts down; in
                            // that case the results are dropped instead of touching the UI.
                            if (Application.Current?.Dispatcher != null)
                            {
                                await Application.Current.Dispatcher.Invoke(async () =>
                                {
                                    RecentGameHistory.Clear();
                                    // ServiceStack's ConvertTo copies matching properties from
                                    // each returned scoreboard into a LegacyScoreboardItemModel.
                                    RecentGameHistory.AddRange(
                                        scoreboards?.Scoardboards?.Select(o => o.ConvertTo<LegacyScoreboardItemModel>())
                                        ?? Array.Empty<LegacyScoreboardItemModel>());
                                    HomeGameHistoryIndex = 0;
                                });
                            }
                        }
                    }
                });
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
        }

        /// <summary>
        /// Both the avatar and the name save go through here. GroupService.RefreshUsers is passed
        /// to TaskThrottle.Throttle with a five-second span instead of being called directly.
        /// </summary>
        public async Task RefreshFriends()
        {
            await TaskThrottle.Throttle(
               () => GroupService.RefreshUsers(),
               TimeSpan.FromSeconds(5));
        }


        #region Add Friend Command

        /// <summary>
        /// Gets the AddFriendCommand.
        /// </summary>
        public DelegateCommand<object> AddFriendCommand
        {
            get
            {
                return _addFriendCommand
                    ?? (_addFriendCommand = new DelegateCommand<object>(async (o) => { await CmdAddFriendCommand(o); }));
            }
        }

        /// <summary>
        /// Execute addFriend
        /// </summary>
        public async Task CmdAddFriendCommand(object o)
        {
            // Legacy users return early with no request. On success the id is also added to
            // MyUser.FriendUsers before the row's UpdateFields runs, so the row can recompute from
            // the local list without waiting for a full refresh. Failures are logged at info
            // level.
            try
            {
                if (o is UserItemModel user)
                {
                    if (user.IsLegacy)
                    {
                        return;
                    }

                    using (var cl = LoginService.GetDefaultAuthClient())
                    {
                        var response = await HttpUtil.Request<AddUserFriendResponse>(cl, new AddUserFriend() { UserId = user.UserId });

                        if (response != null && response.Success)
                        {
                            LoginService.MyUser.FriendUsers.Add(user.UserId);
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

        #endregion

        #region Remove Friend Command


        public DelegateCommand<object> RemoveFriendCommand => _removeFriendCommand ?? (_removeFriendCommand = new DelegateCommand<object>(async (o) => { await CmdRemoveFriendCommand(o); }));
        /// <summary>
        /// Execute remove user Friend
        /// </summary>
        public async Task CmdRemoveFriendCommand(object obj)
        {
            // Mirrors the add path: only a successful response removes the id from
            // MyUser.FriendUsers and refreshes the row. Exceptions are logged at info level.
            try
            {
                if (obj is UserItemModel user)
                {
                    using (var cl = LoginService.GetDefaultAuthClient())
                    {
                        var response = await HttpUtil.Request<RemoveUserFriendResponse>(cl, new RemoveUserFriend() { UserId = user.UserId });
                        if (response != null && response.Success)
                        {
                            LoginService.MyUser.FriendUsers.Remove(user.UserId);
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

        #endregion

        #region Ignore

        public DelegateCommand<object> IgnoreUserCommand => _ignoreUserCommand ?? (_ignoreUserCommand = new DelegateCommand<object>(async (o) => { await CmdIgnoreUserCommand(o); }));
        /// <summary>
        /// Execute ignore user
        /// </summary>
        public async Task CmdIgnoreUserCommand(object obj)
        {
            // On success the user id is added to MyUser.IgnoredUsers. Unlike the friend commands,
            // the row's UpdateFields call is sent through the UI dispatcher.
            try
            {
                if (obj is UserItemModel user)
                {
                    using (var cl = LoginService.GetDefaultAuthClient())
                    {
                        var response = await HttpUtil.Request<IgnoreUserResponse>(cl, new IgnoreUser() { UserId = user.UserId });

                        if (response != null && response.Success)
                        {
                            LoginService.MyUser.IgnoredUsers.Add(user.UserId);
                            await Application.Current.Dispatcher.Invoke(async () =>
                            {
                                user.UpdateFields();
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Info(e);
            }
        }

        #endregion

        #region Unignore

        public DelegateCommand<object> UnignoreUserCommand => _unignoreUserCommand ?? (_unignoreUserCommand = new DelegateCommand<object>(async (o) => { await CmdUnignoreUserCommand(o); }));
        /// <summary>
        /// Execute unignore user
        /// </summary>
        public async Task CmdUnignoreUserCommand(object obj)
        {
            // Reverses CmdIgnoreUserCommand: a successful response removes the id from
            // MyUser.IgnoredUsers and refreshes the row on the dispatcher.
            try
            {
                if (obj is UserItemModel user)
                {
                    using (var cl = LoginService.GetDefaultAuthClient())
                    {
                        var response = await HttpUtil.Request<UnignoreUserResponse>(cl, new UnignoreUser() { UserId = user.UserId });

                        if (response != null && response.Success)
                        {
                            LoginService.MyUser.IgnoredUsers.Remove(user.UserId);
                            await Application.Current.Dispatcher.Invoke(async () =>
                            {
                                user.UpdateFields();
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Info(e);
            }
        }

        #endregion

        public DelegateCommand<object> StartWhisperCommand => _startWhisperCommand ?? (_startWhisperCommand = new DelegateCommand<object>(async (o) => { await CmdStartWhisperCommand(o); }));

        /// <summary>
        /// Passes the user and the home chat text box to the chat view model's SetWhisper, which
        /// sets up the whisper input. This requires View and its chat view to be loaded.
        /// </summary>
        public async Task CmdStartWhisperCommand(object obj)
        {
            if (obj is UserItemModel user)
            {
                View.HomeChatView.Model.SetWhisper(user, View.HomeChatTextBox, true);
            }
        }

        public DelegateCommand<object> InviteCommand => _inviteCommand ?? (_inviteCommand = new DelegateCommand<object>(async (o) => { await CmdInviteCommand(o); }));

        /// <summary>
        /// Acts as a toggle. An already invited user has the invite cancelled. Otherwise the user
        /// is invited only if not already in MyGroup.UserIds; with no group data the check passes.
        /// IsInvited is set before the request so the row updates at once, and set back to false if
        /// ChatService.InviteUser reports failure. For example, clicking a user who is already a
        /// group member does nothing.
        /// </summary>
        public async Task CmdInviteCommand(object obj)
        {
            if (obj is UserItemModel user && user != null)
            {
                if (user.IsInvited)
                {
                    await CmdCancelInvite(user);
                }
                else if (GroupService?.MyGroup?.UserIds?.All(it => it != user.UserId) ?? true)
                {
                    user.IsInvited = true;
                    await Task.Run(async () =>
                    {
                        var success = await ChatService.InviteUser(user);

                        if (!success)
                        {
                            user.IsInvited = false;
                        }
                    });
                }
            }
        }


        /// <summary>
        /// Starts the scoreboard refresh and returns before it finishes; the refresh handles its
        /// own errors.
        /// </summary>
        public void OnLoadedVisible()
        {
            RefreshHomeScoreboards().ConfigureAwait(false);
        }

        public DelegateCommand<object> ManageUserCommand => _manageUserCommand ?? (_manageUserCommand = new DelegateCommand<object>(async (o) => { await CmdManageUserCommand(o); }));

        /// <summary>
        /// Resolves a ManagementView from the container, gives it the selected user and shows it.
        /// </summary>
        public async Task CmdManageUserCommand(object obj)
        {
            if (obj is UserItemModel user)
            {
                var management = App.UnityContainer.Resolve<ManagementView>();
                management.User = user;
                management.Show();
            }
        }

        /// <summary>
        /// The current lock must be saved before it is forced on, otherwise OnLeaveLobby would only
        /// ever restore true. Forcing the lock also opens the chat flyout. The user refresh starts
        /// without being awaited.
        /// </summary>
        public void OnLobbyJoined()
        {
            PreviousChatLock = IsChatLocked;
            IsChatLocked = true;
            IsLobbyViewOpen = true;
            GroupService.RefreshUsers().ConfigureAwait(false);
        }

        /// <summary>
        /// Restores the lock saved on joining. If that value was false, the flyout stays open
        /// because unlocking never closes it.
        /// </summary>
        public void OnLeaveLobby()
        {
            IsChatLocked = PreviousChatLock;
            IsLobbyViewOpen = false;
            GroupService.RefreshUsers().ConfigureAwait(false);
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call
        /// OnPropertyChanged() with no argument; other names are passed for derived properties.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs on the UI dispatcher. If the banned id is the current user, it waits a second, ends
        /// the subscription session, logs out and shows a modal notice. For anyone else, it deletes
        /// that user's messages from every open channel.
        /// </summary>
        private void SubscriptionServiceOnUserWasBanned(Guid userId)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    if (userId == LoginService?.MyUser?.UserId)
                    {
                        await Task.Delay(1000);

                        SubscriptionService?.TryHandleLogout();
                        LoginService?.Logout();

                        new ConfirmationModalView().ShowModal(string.Empty,
                            $"Your account has been banned. Please contact an admin if you have any questions.",
                            "Okay");
                    }
                    else
                    {
                        foreach (var channel in ChatService.ChatChannels)
                        {
                            // ToList copies the messages before Where filters them, so removing
                            // items from ChatMessages in the inner loop does not change the
                            // sequence being enumerated.
                            var chatMessages = channel.ChatMessages.ToList().Where(o => o.UserId == userId);

                            foreach (var chatMessage in chatMessages)
                            {
                                channel.ChatMessages.Remove(chatMessage);
                            }
                        }
                    }
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A reconnected websocket needs the default channels joined again.
        /// </summary>
        private void SubscriptionServiceOnWebsocketReconnected()
        {
            JoinDefaultChatChannel();
        }

        private void FriendListFilteringOptionsOnFriendListRefreshRequired(bool obj)
        {
            // Ordering by last online keeps LastLogin as the third sort key; without it the rows
            // of a category fall through to Name.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // SortDescription compares by property name and direction, so Remove finds the
                // LastLogin entry built here and removing it first prevents a duplicate when the
                // option is switched on twice. Index 2 assumes UserCategory and IsMyGroupLeader
                // hold the first two slots. Example: [UserCategory, IsMyGroupLeader, Name] becomes
                // [UserCategory, IsMyGroupLeader, LastLogin, Name].
                var lastLogin = new SortDescription(nameof(UserItemModel.LastLogin), ListSortDirection.Descending);
                FriendsViewSource.SortDescriptions.Remove(lastLogin);
                if (obj)
                {
                    FriendsViewSource.SortDescriptions.Insert(2, lastLogin);
                }
            });
        }

        /// <summary>
        /// Null when ConfigManager has no runtime settings; the constructor's sort setup treats
        /// that case as ordering by last online.
        /// </summary>
        public FriendListFilteringOptions FriendListFilteringOptions => ConfigManager.Instance.RuntimeSettings?.FriendListFilteringOptions;

        public FriendSearchFilterOptions FriendSearchFilterOptions
        {
            get => _friendSearchFilterOptions;
            set
            {
                if (Equals(value, _friendSearchFilterOptions)) return;
                _friendSearchFilterOptions = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A grouped user whose group has more than one member is shown only if they are its
        /// leader, so each group takes a single row. The current user's own row is always hidden
        /// unless its id is Guid.Empty. Everyone else is decided by
        /// FriendSearchFilterOptions.ShouldShow. For example, in a three-member group only the
        /// leader passes; a Grouped user in a one-member group falls through to ShouldShow. Items
        /// that are not UserItemModel keep the default Accepted value of true.
        /// </summary>
        private void FriendsViewSourceOnFilter(object sender, FilterEventArgs e)
        {
            if (e.Item is UserItemModel user)
            {
                if (user.UserCategory == EUserCategory.Grouped && user != null && user.Group?.GroupMembers?.Count > 1)
                {
                    e.Accepted = user.IsLeader;
                    return;
                }
                else if (LoginService.MyUser != null && user.UserId == LoginService.MyUser.UserId && user.UserId != Guid.Empty)
                {
                    e.Accepted = false;
                    return;
                }

                e.Accepted = FriendSearchFilterOptions.ShouldShow(user);
            }
        }

        /// <summary>
        /// Collapses the pending-invites button and then cancels every pending invite one by one.
        /// Each user is unflagged and removed locally before its cancel request is awaited. It
        /// expects View and GroupService.MyGroup to be set.
        /// </summary>
        public async Task CmdCancelAllInvite()
        {
            View.PendingInvitesButton.IsExpanded = false;
            // Iterates a copy, because the loop body removes users from PendingGroupMembers.
            foreach (var user in GroupService.MyGroup.PendingGroupMembers.ToList())
            {
                user.IsInvited = false;
                if (GroupService?.MyGroup?.PendingGroupMembers != null && GroupService.MyGroup.PendingGroupMembers.Contains(user))
                {
                    GroupService.MyGroup.PendingGroupMembers.Remove(user);
                }
                await Task.Run(async () =>
                {
                    await ChatService.CancelInviteUser(user);
                });
            }
        }

        public DelegateCommand<object> KickUserToLoginCommand => _kickUserToLoginCommand ?? (_kickUserToLoginCommand = new DelegateCommand<object>(async (o) => { await CmdKickUserToLoginCommand(o); }));
        /// <summary>
        /// Sends KickUser for the target user's id; the response is not inspected.
        /// </summary>
        public async Task CmdKickUserToLoginCommand(object obj)
        {
            if (obj is UserItemModel user)
            {
                using (var cl = LoginService.GetDefaultAuthClient())
                {
                    var response = await HttpUtil.Request<KickUserResponse>(cl, new KickUser() { UserId = user.UserId });
                }
            }
        }

        public DelegateCommand<object> SetGroupLeaderCommand => _setGroupLeaderCommand ?? (_setGroupLeaderCommand = new DelegateCommand<object>(async (o) => { await CmdSetGroupLeaderCommand(o); }));
        /// <summary>
        /// Passes the new leader's id to ChatService.SetLeader, which carries out the change.
        /// </summary>
        public async Task CmdSetGroupLeaderCommand(object obj)
        {
            if (obj is UserItemModel user)
            {
                await ChatService.SetLeader(user.UserId);
            }
        }

        /// <summary>
        /// Rebuilds the friends view when the search options ask for it; the handler's name is
        /// passed along as the second argument.
        /// </summary>
        private void FriendSearchFilterOptionsOnFilterViewRefreshRequest()
        {
            ControlUtil.RefreshView(FriendsViewSource, nameof(FriendSearchFilterOptionsOnFilterViewRefreshRequest));
        }

        private void IsQueuedChanged(bool obj)
        {
        }

        /// <summary>
        /// Bound by the home view to show the friends list; Dispose sets it to null.
        /// </summary>
        public CollectionViewSource FriendsViewSource
        {
            get { return _friendsViewSource; }
            set
            {
                if (Equals(value, _friendsViewSource)) return;
                _friendsViewSource = value;
                OnPropertyChanged();
            }
        }

        #region Cancel Invite Command

        /// <summary>
        /// Gets the CancelInviteCommand.
        /// </summary>
        public DelegateCommand<object> CancelInvite => _cancelInvite ?? (_cancelInvite = new DelegateCommand<object>(async (o) => { await CmdCancelInvite(o); }));

        /// <summary>
        /// Execute CancelInvite
        /// </summary>
        public async Task CmdCancelInvite(object obj)
        {
            // Local state changes first: the invited flag is cleared and the user is dropped from
            // PendingGroupMembers if present, so the UI updates before the cancel request is sent
            // off the UI thread. CmdInviteCommand also calls this when an invited user is clicked
            // again.
            if (obj is UserItemModel user)
            {
                user.IsInvited = false;
                if (GroupService?.MyGroup?.PendingGroupMembers != null && GroupService.MyGroup.PendingGroupMembers.Contains(user))
                {
                    GroupService.MyGroup.PendingGroupMembers.Remove(user);
                }
                await Task.Run(async () =>
                {
                    await ChatService.CancelInviteUser(user);
                });
            }
        }

        #endregion

        public DelegateCommand<object> KickGroupCommand => _kickGroupCommand ?? (_kickGroupCommand = new DelegateCommand<object>(async (o) => { await CmdKickGroupCommand(o); }));
        /// <summary>
        /// A null parameter stands for the current user, so the same command removes someone else
        /// from the group or leaves the group oneself.
        /// </summary>
        public async Task CmdKickGroupCommand(object obj)
        {
            if (obj == null)
            {
                obj = LoginService.MyUser;
            }

            if (obj is UserItemModel user)
            {
                await ChatService.RemoveFromGroup(user.UserId);
            }
        }

        public DelegateCommand<object> SelectChatChannel => _selectChatChannel ?? (_selectChatChannel = new DelegateCommand<object>(async (o) => { await CmdSelectChatChannel(o); }));
        /// <summary>
        /// Only a ChatChannelItemModel parameter changes the selected channel; anything else is
        /// ignored.
        /// </summary>
        public async Task CmdSelectChatChannel(object obj)
        {
            if (obj is ChatChannelItemModel model)
            {
                SelectedChannel = model;
            }
        }

        public DelegateCommand<object> CloseTab => _closeTabCommand ?? (_closeTabCommand = new DelegateCommand<object>(async (o) => { await CmdCloseTab(o); }));
        public async Task CmdCloseTab(object obj)
        {
            _ = obj as MetroTabItem;
        }

        /// <summary>
        /// Finds the local channel with the leaving channel's id; a null argument matches nothing
        /// and the method returns. On the UI thread it first selects the first channel with a
        /// different name, compared without case, so the selection never stays on the channel being
        /// removed; with no other channel it becomes null. It then makes every hidden message of
        /// the leaving channel visible and removes the channel.
        /// </summary>
        private void SubscriptionServiceOnChannelLeaveRequested(AvalonChatChannel avalonChatChannel)
        {
            var channel = ChatService.ChatChannels.FirstOrDefault(o => avalonChatChannel != null && o.ChannelId == avalonChatChannel.ChannelId);
            if (channel != null)
            {
                Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    SelectedChannel = ChatService.ChatChannels.FirstOrDefault(o => !o.ChannelName.Equals(avalonChatChannel.ChannelName, StringComparison.InvariantCultureIgnoreCase));

                    foreach (var message in channel.ChatMessages)
                    {
                        if (!message.IsVisible)
                        {
                            message.IsVisible = true;
                        }
                    }
                    ChatService.ChatChannels.Remove(channel);
                });
            }
        }

        /// <summary>
        /// Runs off the UI thread and ignores updates whose ChannelId equals the current user's id.
        /// For a whisper channel, ChannelId is treated as the other user's id. Member and moderator
        /// lists are cut down to that user and the current user, matched against
        /// GroupService.Instance.Users, and then applied on the dispatcher. The dispatcher step
        /// either refreshes an existing channel's user list or creates a new channel when the
        /// current user is a member. Exceptions are logged at info level.
        /// </summary>
        private async void ChatServiceOnChannelUpdateRequested(AvalonChatChannel channel)
        {
            try
            {
                await Task.Run(async () =>
                {
                    if (LoginService.MyUser != null && channel.ChannelId != LoginService.MyUser.UserId)
                    {
                        if (channel != null && channel.IsWhisperChannel)
                        {
                            if (channel.UserIds != null)
                            {
                                // Example: a whisper channel whose id is user B, with members [A
                                // (self), C], first becomes [A, C, B], then loses C, leaving [A,
                                // B].
                                if (!channel.UserIds.Contains(channel.ChannelId))
                                {
                                    channel.UserIds.Add(channel.ChannelId);
                                }

                                // ToList snapshots the ids to remove, because removing from
                                // UserIds while enumerating it directly would throw.
                                foreach (Guid user in channel.UserIds.Where(user => user != channel.ChannelId && user != LoginService.MyUser.UserId).ToList())
                                {
                                    channel.UserIds.Remove(user);
                                }
                            }
                            if (channel.ModeratorsIds != null)
                            {
                                foreach (Guid userId in channel.ModeratorsIds.Where(user => user != channel.ChannelId && user != LoginService.MyUser.UserId).ToList())
                                {
                                    channel.ModeratorsIds.Remove(userId);
                                }
                            }
                        }

                        var moderators = GroupService.Instance.Users.Where(o => channel.ModeratorsIds?.Contains(o.UserId) == true).ToList();
                        var users = GroupService.Instance.Users.Where(o => channel.UserIds.Contains(o.UserId)).ToList();

                        if (Application.Current.Dispatcher != null)
                        {
                            await Application.Current.Dispatcher.InvokeAsync(async () =>
                            {
                                var chatChannel = ChatService.ChatChannels.FirstOrDefault(o => o.ChannelId == channel.ChannelId);

                                if (chatChannel != null)
                                {
                                    // When the channel already exists, any other channel with the
                                    // same name but a different id is removed, leaving one entry
                                    // per name.
                                    var removeChannel = ChatService.ChatChannels.FirstOrDefault(o => o.ChannelName == chatChannel.ChannelName && o.ChannelId != chatChannel.ChannelId);

                                    if (removeChannel != null)
                                    {
                                        ChatService.ChatChannels.Remove(removeChannel);
                                    }
                                }
                                // UnionBy merges members and moderators by UserId. The merged list
                                // is used only to check that the current user belongs to the
                                // channel.
                                var allItems = users.UnionBy(moderators, model => model.UserId).ToList();
                                // Moderators are taken out of the plain user list so nobody
                                // appears twice in the member list.
                                users = users.Where(o => moderators.All(m => m.UserId != o.UserId)).ToList();

                                List<ChatUserCompositeItemModel> moderatorUsers = moderators?.Select(o => new ChatUserCompositeItemModel { User = o, IsModerator = true })?.ToList();
                                List<ChatUserCompositeItemModel> usualUsers = users?.Select(o => new ChatUserCompositeItemModel { User = o })?.ToList();
                                // Moderators are listed first, then everyone sorted by name; if
                                // both lists are null the channel gets an empty member list.
                                var items = usualUsers?.Union(moderatorUsers)?.OrderByDescending(o => o.IsModerator)?.ThenBy(o => o?.User?.Name)?.ToList() ?? new List<ChatUserCompositeItemModel>();

                                if (chatChannel == null)
                                {
                                    // A channel is created only when the current user is among its
                                    // members or moderators; otherwise the update is dropped.
                                    if (allItems.Any(arg => arg.UserId == LoginService.MyUser.UserId))
                                    {
                                        ChatChannelItemModel chatChannelItemModel = new ChatChannelItemModel
                                        {
                                            IsWhisperChannel = channel.IsWhisperChannel,
                                            IsFixedChannel = channel.IsFixedChannel,
                                            ChannelId = channel.ChannelId,
                                            ChatMessages = new ObservableCollection<ChatMessageItemModel>(),
                                            ChannelName = channel.ChannelName,
                                            Users = new ObservableCollection<ChatUserCompositeItemModel>(items),
                                        };

                                        if (chatChannelItemModel.IsWhisperChannel)
                                        {
                                            if (_defaultChannel != null)
                                            {
                                                // A new whisper channel starts with the CHAT
                                                // messages from the default channel that the other
                                                // user sent or that were addressed to them, so
                                                // earlier private messages show up in the new tab.
                                                var logs = ChatService.ChatChannels.FirstOrDefault(o => o.ChannelId == _defaultChannel.ChannelId)?.ChatMessages.Where(o => o.MessageType == EChatMessageType.CHAT && (o.TargetId == chatChannelItemModel.ChannelId || o.UserId == chatChannelItemModel.ChannelId)).ToList();

                                                if (logs != null)
                                                {
                                                    chatChannelItemModel.ChatMessages.AddRange(logs);
                                                }
                                            }
                                        }

                                        ChatService.ChatChannels.Add(chatChannelItemModel);
                                        // Every new channel except the stream channel becomes the
                                        // selected one. The stream channel stays in the background
                                        // and gets IsAllChat false, so broadcast messages aimed at
                                        // it stay out of the other channels.
                                        if (chatChannelItemModel.ChannelId != AvalonChatChannel.AvalonWelreniaStreamChannelId)
                                        {
                                            SelectedChannel = chatChannelItemModel;
                                        }
                                        else
                                        {
                                            chatChannelItemModel.IsAllChat = false;
                                        }
                                    }
                                }
                                else
                                {
                                    chatChannel.Users = new ObservableCollection<ChatUserCompositeItemModel>(items);
                                }

                                // update the default channel so it can properly filter
                                ChatService.UpdateDefaultChannel();
                            });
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
        /// Runs on the UI dispatcher; the Guid argument is not read. Every message except a
        /// CHAT_COMMAND counts as unread: it is flagged and the global LoginService.UnreadMessages
        /// counter goes up. The listed types are broadcast types; everything else goes only to the
        /// channel whose id matches.
        /// </summary>
        private async void ChatServiceOnChatResponseReceived(Guid guid, ChatMessageItemModel message)
        {
            await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                var unread = message.MessageType != EChatMessageType.CHAT_COMMAND;

                if (unread)
                {
                    message.IsUnread = true;
                    ++LoginService.UnreadMessages;
                }

                if (message.MessageType == EChatMessageType.CHAT ||
                    message.MessageType == EChatMessageType.CHAT_COMMAND ||
                    message.MessageType == EChatMessageType.INVITE ||
                    message.MessageType == EChatMessageType.JOIN ||
                    message.MessageType == EChatMessageType.EMOJI ||
                    // A system line, such as a declined group ready check, carries no channel, so
                    // it shows in every channel instead of being dropped.
                    message.MessageType == EChatMessageType.System)
                {
                    var currentChannel = ChatService.ChatChannels.FirstOrDefault(o => o.ChannelId == message.ChannelId);

                    foreach (ChatChannelItemModel model in ChatService.ChatChannels)
                    {
                        // A broadcast message is added to every channel when its own channel is
                        // unknown or is an all-chat channel, otherwise only to its own channel.
                        // For example, a CHAT message for a channel with IsAllChat false lands
                        // only there, while one with an unknown channel id lands in every open
                        // channel.
                        if (currentChannel == null || currentChannel.IsAllChat || model.ChannelId == currentChannel.ChannelId)
                        {
                            model.ChatMessages.Add(message);

                            if (unread)
                            {
                                model.UpdateUnread();
                            }
                        }
                    }
                }
                else
                {
                    // Non-broadcast messages are dropped when no channel has a matching id.
                    var channel = ChatService.ChatChannels?.FirstOrDefault(model => model.ChannelId == message.ChannelId);
                    channel?.ChatMessages?.Add(message);
                    if (unread)
                    {
                        channel?.UpdateUnread();
                    }
                }
            });
        }

        public DelegateCommand TestCommand => _testCommand ?? (_testCommand = new DelegateCommand(async () => await CmdTestCommand()));

        public async Task CmdTestCommand()
        {
            try
            {
                HttpUtil.Request<GetArenaCompletedResponse>(LoginService.GetDefaultAuthClient(), new GetArenaCompleted());
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public DelegateCommand ToggleFriends => _toggleFriends ?? (_toggleFriends = new DelegateCommand(async () => await CmdToggleFriends()));

        /// <summary>
        /// Flips IsFriendsVisible; the setter raises the change.
        /// </summary>
        public async Task CmdToggleFriends()
        {
            IsFriendsVisible = !IsFriendsVisible;
        }

        // ========================================================================
        #region State Backward Command

        public async Task CmdStateBackward()
        {
            await MainControlViewModel.CmdGoHistoryCommand();
        }

        /// <summary>
        /// Gets the backward command.
        /// </summary>
        public DelegateCommand StateBackward
        {
            get
            {
                return _stateBackward
                    ?? (_stateBackward = new DelegateCommand(async () => await CmdStateBackward()));
            }
        }

        #endregion

        // ========================================================================
        #region State Forward Command

        public async Task CmdStateForward()
        {
            await MainControlViewModel.CmdGoFutureCommand();
        }

        /// <summary>
        /// Gets the forward command.
        /// </summary>
        public DelegateCommand StateForward
        {
            get
            {
                return _stateForward
                    ?? (_stateForward = new DelegateCommand(async () => await CmdStateForward()));
            }
        }

        #endregion

        public async Task CmdViewLastGameSummary()
        {
        }

        /// <summary>
        /// Nulls the friends view first, then removes the event handlers added by Subscribe.
        /// </summary>
        public void Dispose()
        {
            FriendsViewSource = null;
            Unsubscribe();
        }

        #endregion

        /// <summary>
        /// Orders CollectionViewGroup headers by matching each group's Name text to an
        /// EUserConnectionStatus name and comparing the enum values; a smaller value sorts first. A
        /// name that matches no status maps to the enum's default value, and any pair that is not
        /// two groups compares as equal.
        /// </summary>
        public class UserCategorySorter : IComparer
        {
            public int Compare(object x, object y)
            {
                if (x is CollectionViewGroup user1 && y is CollectionViewGroup user2)
                {
                    var status1 = ConnectionStatuses.FirstOrDefault(o => o.ToString().Equals(user1.Name.ToString()));
                    var status2 = ConnectionStatuses.FirstOrDefault(o => o.ToString().Equals(user2.Name.ToString()));
                    return status1 > status2 ? 1 : status1 < status2 ? -1 : 0;
                }

                return 0;
            }
        }
    }
}

/*
 * Represents one user, either the signed-in user or someone else, as a bindable view model that
 * raises PropertyChanged for every stored field and for the many flags derived from it. Identity
 * rests only on the user id, through a shared comparer that the Equals override also uses. Most
 * derived flags compare this user with the signed-in user from LoginService.Instance.MyUser and
 * with the groups held by GroupService.Instance. Setters skip equal values, then re-raise the
 * flags that depend on the change, often through UpdateFields. On the signed-in user's own model,
 * some setters also fire static events, start the lobby join subscription, toggle draft visibility
 * or change the selected character login.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using RalvoZa.Controllers.Group;
using RalvoZa.Controllers.Lobby.Lobby;
using Welrenia.Avalon.Client.Enum;
using Welrenia.Avalon.Client.Extensions.TemplateSelector;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using log4net;
using Prism.Commands;
using ServiceStack;

namespace Welrenia.Avalon.Client.View.Home
{
    public class UserItemModel : INotifyPropertyChanged, IAvalonUser, IAvalonUserEditable, IGuidKey, IApiAvalonUser,
        IApiAvalonUserStatuses, IAvalonClientStatus
    {
        #region Custom IDEqualityComparer

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared comparer that treats two models as the same user when their ids match, whatever
        /// their other fields hold. The Equals override delegates to it, so lookups that use
        /// default equality, such as GroupService.Instance.Users.Contains(this), match by id.
        /// </summary>
        public static IEqualityComparer<UserItemModel> UserIdComparer { get; } = new UserIdEqualityComparer();

        private sealed class UserIdEqualityComparer : IEqualityComparer<UserItemModel>
        {
            public bool Equals(UserItemModel x, UserItemModel y)
            {
                // A null on either side yields false, so two nulls are not equal here. Otherwise
                // only the Guid ids are compared.
                return y != null && x != null && x._userId.Equals(y._userId);
            }

            public int GetHashCode(UserItemModel obj)
            {
                // The hash comes from the id alone, which keeps it consistent with Equals. obj
                // must not be null.
                return obj._userId.GetHashCode();
            }
        }

        #endregion

        #region Fields

        #region IUser

        /// <summary>
        /// Static switch shared by every instance. When it is true, the Group getter on the
        /// signed-in user's model builds a fake eight-member group.
        /// </summary>
        private static bool _isDummyEnabled;
        /// <summary>
        /// Once this is set, the GroupId, IsGrouped and GroupCount setters return early, which
        /// keeps the model pinned to the dummy group.
        /// </summary>
        private GroupItemModel _dummyGroup;
        private int? _groupCount;
        private Guid? _groupId;
        private bool? _isGrouped;
        private Guid _userId;


        private EAccountRank _arenaRank;

        /// <summary>
        ///     Property ArenaRank with setter and getter
        /// </summary>
        public EAccountRank ArenaRank
        {
            get => _arenaRank;
            set
            {
                if (value == _arenaRank)
                    return;
                _arenaRank = value;
                OnPropertyChanged(nameof(ArenaRank));
            }
        }

        /// <summary>
        /// Both converted characters are rebuilt with ConvertTo on every read and are null when the
        /// source character is null. The CurrentCharacter and SuggestedCharacter setters re-raise
        /// them.
        /// </summary>
        public GameCharacterItemModel ConvertedCurrentCharacter => CurrentCharacter?.ConvertTo<GameCharacterItemModel>();
        public GameCharacterItemModel ConvertedSuggestCharacter => SuggestedCharacter?.ConvertTo<GameCharacterItemModel>();
        private LobbyItemModel _currentLobby;

        public LobbyItemModel CurrentLobby
        {
            get => _currentLobby;
            set
            {
                if (Equals(value, _currentLobby))
                    return;

                // Leaving a lobby notifies the home view model before the field changes, so the
                // handler still sees the old lobby in _currentLobby.
                if (value == null)
                    HomeViewModel.CurrentHomeViewModel.OnLeaveLobby();

                _currentLobby = value;
                OnPropertyChanged(nameof(CurrentLobby));
                // LobbyId is synced from the new lobby, or Guid.Empty when it is cleared. For the
                // signed-in user, that setter may start the join-lobby subscription.
                LobbyId = value?.LobbyId ?? Guid.Empty;
                UpdateFields();
                // IsInviteToLobbyAvailable on every listed user depends on the signed-in user's
                // lobby, so a lobby change on the signed-in user's model refreshes all of them.
                if (IsMyUser)
                    foreach (var userItemModel in GroupService.Instance.Users)
                        userItemModel.UpdateLobbyStatus();
            }
        }

        /// <summary>
        /// Uses the current character's class if there is one, falls back to the suggested
        /// character's class, and returns an empty string when there is neither. The numeric Class
        /// is cast to ECharacterClass, so a number with no named member prints as digits.
        /// </summary>
        public string DisplayedClassName
        {
            get
            {
                if (CurrentCharacter == null)
                    return SuggestedCharacter != null ? ((ECharacterClass)SuggestedCharacter.Class).ToString() : string.Empty;
                ECharacterClass classA = (ECharacterClass)CurrentCharacter.Class;
                return classA.ToString();
            }
        }

        #endregion

        #region Draft

        private DraftInformation _draftInformation;

        public DraftInformation DraftInformation
        {
            get => _draftInformation;
            set
            {
                if (Equals(value, _draftInformation))
                    return;
                _draftInformation = value;
                OnPropertyChanged(nameof(DraftInformation));
                // IsDraftLobbyAvailable reads DraftInformation, so it is re-raised here.
                OnPropertyChanged(nameof(IsDraftLobbyAvailable));
            }
        }

        private DraftStatus _draftStatus;

        public DraftStatus DraftStatus
        {
            get => _draftStatus;
            set
            {
                if (Equals(value, _draftStatus))
                    return;
                _draftStatus = value;
                OnPropertyChanged(nameof(DraftStatus));

            // Only status changes on the signed-in user's model reach the static
            // DraftStatusUpdated event, which is shared by every instance.
            if (IsMyUser)
                DraftStatusUpdated?.Invoke(value);
            }
        }

        #endregion

        private List<Guid> _friendUsers;

        public List<Guid> FriendUsers
        {
            get => _friendUsers;
            set
            {
                // List<Guid> does not override Equals, so this compares references. Assigning a
                // new list raises notifications, but changing the same list in place raises
                // nothing.
                if (Equals(value, _friendUsers))
                    return;
                _friendUsers = value;
                OnPropertyChanged(nameof(FriendUsers));
                // UpdateFields re-raises IsFriend, UserCategory and the other derived flags on
                // this model.
                UpdateFields();
            }
        }

        public GroupItemModel Group
        {
            get
            {
                // Dummy mode only applies once: dummy mode is on, no dummy exists yet, the id is
                // set, this is the signed-in user's model, GroupService lists it, and its category
                // is Online.
                if (_isDummyEnabled && _dummyGroup == null && UserId != Guid.Empty && IsMyUser &&
                    GroupService.Instance.Users.Contains(this) && UserCategory == EUserCategory.Online)
                {
                    // Setup dummy group
                    var dummyGroupId = GroupService.DummyGroupId;
                    // Eight copies of the signed-in user's own id, so the group looks full.
                    var dummyUsers =
                        Enumerable.Range(0, 8).Select(
                            o => UserId);
                    // Backing fields are written directly. With _dummyGroup still null, the
                    // setters would read Group and re-enter this block.
                    _isGrouped = true;
                    _groupCount = 8;

                    _dummyGroup = new GroupItemModel
                    {
                        GroupSize = 8,
                        LeaderId = UserId,
                        PendingIds = new List<Guid>(),
                        UserIds = new List<Guid>(),
                        GroupId = dummyGroupId,
                        IsDummy = true
                    };
                    // UserIds gets eight entries, so GroupSize, the id list and _groupCount all
                    // agree on eight.
                    _dummyGroup.UserIds.AddRange(dummyUsers);
                    // Registered in the shared Groups collection so that the lookup at the end of
                    // this getter finds it under dummyGroupId.
                    GroupService.Instance?.Groups.Add(_dummyGroup);
                    // Assigned to the field because, with _dummyGroup now set, the GroupId setter
                    // would return without storing the value.
                    _groupId = dummyGroupId;
                    _dummyGroup.UpdateGroupValues();
                    // No setter ran, so notifications are raised by hand. Raising Group from
                    // inside its own getter makes bindings read it again, and that read skips this
                    // block because _dummyGroup is now set.
                    OnPropertyChanged(nameof(GroupId));
                    OnPropertyChanged(nameof(IsGrouped));
                    OnPropertyChanged(nameof(UserCategory));
                    OnPropertyChanged(nameof(Group));
                    OnPropertyChanged(nameof(IsLeaveable));
                    OnPropertyChanged(nameof(IsMyGroupLeader));
                    OnPropertyChanged(nameof(IsGroupedWithPlayers));
                }

                // Looks the group up on every read. The result is null when the service, its list
                // or a group with a matching GroupId is missing.
                return GroupService.Instance?.Groups?.FirstOrDefault(o => o.GroupId == GroupId);
            }
        }

        private List<Guid> _ignoredUsers;

        public List<Guid> IgnoredUsers
        {
            get => _ignoredUsers;
            set
            {
                if (Equals(value, _ignoredUsers))
                    return;
                _ignoredUsers = value;
                OnPropertyChanged(nameof(IgnoredUsers));
                UpdateFields();
            }
        }

        private bool _isBanned;

        public bool IsBanned
        {
            get => _isBanned;
            set
            {
                if (value == _isBanned)
                    return;
                _isBanned = value;
                OnPropertyChanged(nameof(IsBanned));
            }
        }

        /// <summary>
        /// Each role flag tests one bit of the DraftRole flags value, so one user can hold several
        /// roles at once. Both the Newtonsoft and System.Text.Json serializers skip these derived
        /// values.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore, JsonIgnore]
        public bool IsCcRole => (DraftRole & EDraftRole.CrowdControl) != 0;

        /// <summary>
        ///     Destroy lobby is only visible to the lobby owner or an admin
        /// </summary>
        public bool IsDestroyLobbyVisible => IsLobbyOwner || IsAdmin;

        [Newtonsoft.Json.JsonIgnore, JsonIgnore]
        public bool IsDpsRole => (DraftRole & EDraftRole.DPS) != 0;

        /// <summary>
        /// True only on the signed-in user's own model, with draft information carrying a non-empty
        /// DraftId and a known DraftStatus. MyUserResolved is dereferenced directly, so a signed-in
        /// user is required.
        /// </summary>
        public bool IsDraftLobbyAvailable =>
            MyUserResolved.UserId == UserId && DraftInformation != null &&
            DraftInformation.DraftId != Guid.Empty && DraftStatus != null;

        /// <summary>
        /// True when the signed-in user is in a non-empty draft, this user has the same DraftId,
        /// and this user is outside the signed-in user's group. For example, if both have DraftId D
        /// and are in different groups, the result is true; in the same group they are teammates
        /// and the result is false.
        /// </summary>
        public bool IsDraftOpponent => MyUserResolved?.DraftId is Guid myDraftId && myDraftId != Guid.Empty &&
                                       DraftId == MyUserResolved?.DraftId &&
                                       !IsMyGroup;

        /// <summary>
        /// False when nobody is signed in or the signed-in user's friend list is null.
        /// </summary>
        public bool IsFriend =>
            MyUserResolved?.FriendUsers?.Any(
                o => o == UserId) ?? false;

        /// <summary>
        ///     Is grouped with other players other than yourself
        /// </summary>
        public bool IsGroupedWithPlayers => IsGrouped.GetValueOrDefault() && GroupCount.GetValueOrDefault() > 1;

        public bool IsIgnored =>
            MyUserResolved?.IgnoredUsers?.Any(
                o => o == UserId) ?? false;

        /// <summary>
        /// Both this flag and IsNotInMyLobby are false when the signed-in user has no lobby, so
        /// they are not strict opposites.
        /// </summary>
        public bool IsInMyLobby => MyUserResolved?.CurrentLobby != null &&
                                   MyUserResolved?.CurrentLobby?.LobbyId == LobbyId;


        private bool _isInvited;

        public bool IsInvited
        {
            get => _isInvited;
            set
            {
                if (value == _isInvited)
                    return;
                _isInvited = value;
                OnPropertyChanged(nameof(IsInvited));
            }
        }

        /// <summary>
        /// Reads the invitation list of the signed-in user's lobby, not a list kept on this model.
        /// </summary>
        public bool IsInvitedToLobby => MyUserResolved?.CurrentLobby != null &&
                                        MyUserResolved?.CurrentLobby?.InvitedMembers?.Contains(UserId) == true;

        /// <summary>
        /// Offered only for other users, when the signed-in user has an empty GroupId or one that
        /// differs from this user's. If both GroupIds are null, both comparisons give false and no
        /// invite is offered.
        /// </summary>
        public bool IsInviteToGroupAvailable =>
            !IsMyUser && (MyUserResolved.GroupId == Guid.Empty || MyUserResolved.GroupId != GroupId);

        /// <summary>
        /// Only the owner of the signed-in user's lobby may invite, and only users who are neither
        /// invited nor already members.
        /// </summary>
        public bool IsInviteToLobbyAvailable => MyUserResolved != null && MyUserResolved.IsLobbyOwner &&
                                                !MyUserResolved.CurrentLobby.InvitedMembers.Contains(UserId) &&
                                                !MyUserResolved.CurrentLobby.Members.Contains(UserId);

        /// <summary>
        /// True when this user sits in a lobby and it is not the lobby the signed-in user is in.
        /// </summary>
        public bool IsJoinLobbyAvailable =>
            MyUserResolved != null && LobbyId != Guid.Empty && MyUserResolved.LobbyId != LobbyId;

        /// <summary>
        /// Requires the signed-in user to be an admin, this model to be someone else, and that user
        /// to be online.
        /// </summary>
        public bool IsKickToLoginVisible => MyUserResolved.IsAdmin && UserId != MyUserResolved.UserId &&
                                            UserConnectionStatus == EUserConnectionStatus.Online;

        /// <summary>
        /// Resolves Group with a fresh lookup on every read.
        /// </summary>
        public bool IsLeader => Group != null && Group.LeaderId == UserId;

        public bool IsLeaveable => IsMyUser && IsGrouped.GetValueOrDefault();

        private bool _isLegacy;

        public bool IsLegacy
        {
            get => _isLegacy;
            set
            {
                if (value == _isLegacy)
                    return;
                _isLegacy = value;
                OnPropertyChanged(nameof(IsLegacy));
            }
        }

        /// <summary>
        /// Compares this user with the owner of the signed-in user's lobby, not of this user's own
        /// lobby.
        /// </summary>
        public bool IsLobbyOwner => MyUserResolved?.CurrentLobby != null &&
                                    MyUserResolved.CurrentLobby.LobbyOwnerId == UserId;

        [Newtonsoft.Json.JsonIgnore, JsonIgnore]
        public bool IsMainSupportRole => (DraftRole & EDraftRole.MainSupport) != 0;

        /// <summary>
        /// The empty-id check stops ungrouped users whose GroupId is Guid.Empty from all matching.
        /// </summary>
        public bool IsMyGroup => GroupService.Instance.MyGroup != null &&
                                 GroupService.Instance.MyGroup.GroupId != Guid.Empty &&
                                 GroupService.Instance.MyGroup.GroupId == GroupId;

        /// <summary>
        /// True on the model of whoever leads the signed-in user's group, so it can be true on
        /// someone else's model.
        /// </summary>
        public bool IsMyGroupLeader => GroupService.Instance.MyGroup != null &&
                                       GroupService.Instance.MyGroup.LeaderId != Guid.Empty &&
                                       GroupService.Instance.MyGroup.LeaderId == UserId;

        /// <summary>
        /// When nobody is signed in, the right side is null and the Guid never equals it, so the
        /// result is false.
        /// </summary>
        public bool IsMyUser => UserId == MyUserResolved?.UserId;

        public bool IsNotInMyLobby => MyUserResolved?.CurrentLobby != null &&
                                      MyUserResolved?.CurrentLobby?.LobbyId != LobbyId;

        [Newtonsoft.Json.JsonIgnore, JsonIgnore]
        public bool IsNukerRole => (DraftRole & EDraftRole.Nuker) != 0;

        public bool IsOnline => UserConnectionStatus == EUserConnectionStatus.Online;

        /// <summary>
        /// An admin may always promote. Otherwise the signed-in user must lead the group, and the
        /// target must be a kickable member other than that user.
        /// </summary>
        public bool IsPromoteToLeaderAvailable => MyUserResolved != null &&
                                                  ((IsUserKickable && MyUserResolved.IsMyGroupLeader &&
                                                    UserId != MyUserResolved.UserId) ||
                                                   MyUserResolved.IsAdmin);

/// <summary>
/// Plain auto-property with no change notification, so bindings do not see updates to it.
/// </summary>
public bool IsRefreshingGroup { get; set; }

        /// <summary>
        /// Needs another group that currently holds fewer than eight ids. For example, a group of 7
        /// gives true and a group of 8 gives false.
        /// </summary>
        public bool IsRequestJoinGroupAvailable =>
            GroupId != Guid.Empty && GroupId != MyUserResolved.GroupId &&
            Group?.UserIds != null && UserCategory == EUserCategory.Grouped && Group.UserIds.Count < 8;

        [Newtonsoft.Json.JsonIgnore, JsonIgnore]
        public bool IsSecondarySupportRole => (DraftRole & EDraftRole.SecondarySupport) != 0;

        [Newtonsoft.Json.JsonIgnore, JsonIgnore]
        public bool IsTankRole => (DraftRole & EDraftRole.Tank) != 0;

        /// <summary>
        /// True for a user who is not online and is absent from GroupService's user list.
        /// </summary>
        public bool IsUnknownPublic => UserConnectionStatus != EUserConnectionStatus.Online &&
                                       GroupService.Instance.Users.All(o => o.UserId != UserId);

        /// <summary>
        /// An admin can kick anyone. Otherwise the signed-in user must lead their group, and this
        /// user must be another member of that group.
        /// </summary>
        public bool IsUserKickable => MyUserResolved.IsAdmin || (GroupService.Instance.MyGroup != null &&
                                                                 GroupService.Instance.MyGroup.LeaderId ==
                                                                 MyUserResolved.UserId &&
                                                                 UserId != MyUserResolved.UserId &&
                                                                 GroupService.Instance.MyGroup.UserIds.Contains(
                                                                     UserId));


        private string _lastLoginAgo;

        public string LastLoginAgo
        {
            get => _lastLoginAgo;
            set
            {
                if (value == _lastLoginAgo)
                    return;
                _lastLoginAgo = value;
                OnPropertyChanged(nameof(LastLoginAgo));
            }
        }

        private Guid _lobbyId;
        public Guid LobbyId
        {
            get => _lobbyId;
            set
            {
                if (value.Equals(_lobbyId))
                    return;
                _lobbyId = value;
                OnPropertyChanged(nameof(LobbyId));

                // For the signed-in user, each move to a non-empty lobby asks the subscription
                // service to handle the join. The task is not awaited, so the setter returns
                // before the join finishes.
                if (IsMyUser && value != Guid.Empty)
                    LoginService.Instance.SubscriptionService.TryHandleJoinLobby(LobbyId).ConfigureAwait(false);

                // When the current lobby object already carries the new id, it refreshes its
                // values, passing a null argument.
                if (CurrentLobby != null && CurrentLobby.LobbyId == value)
                    CurrentLobby.UpdateValues(null);
            }
        }


        private DelegateCommand<object> _promoteToLobbyLeaderCommand;

        /// <summary>
        /// Created on first access and cached. The command parameter names the user to promote.
        /// </summary>
        public DelegateCommand<object> PromoteToLobbyLeaderCommand =>
            _promoteToLobbyLeaderCommand ?? (_promoteToLobbyLeaderCommand = new DelegateCommand<object>(async o => { await CmdPromoteToLobbyLeaderCommand(o); }));

        /// <summary>
        /// Recomputed on every read, so setters that affect it raise UserCategory themselves.
        /// </summary>
        public EUserCategory UserCategory => GetUserCategory();

        private EUserConnectionStatus _userConnectionStatus;

        public EUserConnectionStatus UserConnectionStatus
        {
            get => _userConnectionStatus;
            set
            {
                if (value == _userConnectionStatus)
                    return;
                _userConnectionStatus = value;
                OnPropertyChanged(nameof(UserConnectionStatus));
                OnPropertyChanged(nameof(IsOnline));
                // IsOnline and UserCategory are both derived from the connection status.
                OnPropertyChanged(nameof(UserCategory));
            }
        }

        private GetUserDetailsResponse _userDetails;

        public GetUserDetailsResponse UserDetails
        {
            get => _userDetails;
            set
            {
                if (Equals(value, _userDetails))
                    return;
                _userDetails = value;
                OnPropertyChanged(nameof(UserDetails));
            }
        }

        /// <summary>
        /// Starts as a fresh instance so the ProfileImage and AccentColor setters can write to it
        /// without a null check.
        /// </summary>
        private UserImageItemModel _userImageItemModel = new UserImageItemModel();

        public UserImageItemModel UserImageItemModel
        {
            get => _userImageItemModel;
            set
            {
                if (Equals(value, _userImageItemModel))
                    return;
                _userImageItemModel = value;
                OnPropertyChanged(nameof(UserImageItemModel));
            }
        }


        private string _username;

        public string Username
        {
            get => _username;
            set
            {
                if (value == _username)
                    return;
                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        #endregion

        #region AvalonArenaUser

        /// <summary>
        /// Null when LoginService has no instance. Several members dereference it without a check,
        /// so they assume someone is signed in.
        /// </summary>
        private UserItemModel MyUserResolved => LoginService.Instance?.MyUser;


        private Guid? _arenaId;

        public Guid? ArenaId
        {
            get => _arenaId;

            set
            {
                if (value.Equals(_arenaId))
                    return;
                _arenaId = value;
                OnPropertyChanged(nameof(ArenaId));

                // StateChanged is static and shared across every model. Only the signed-in user's
                // ArenaId, InArena and Status changes raise it.
                if (IsMyUser) StateChanged?.Invoke();
            }
        }

        public static event Action StateChanged;

        private bool? _inArena;

        public bool? InArena
        {
            get => _inArena;

            set
            {
                if (value == _inArena)
                    return;
                _inArena = value;
                OnPropertyChanged(nameof(InArena));

                if (IsMyUser) StateChanged?.Invoke();
            }
        }

        #endregion

        #region AvalonUserUserStatus

        private Guid? _draftId;

        public Guid? DraftId
        {
            get => _draftId;

            set
            {
                if (value.Equals(_draftId))
                    return;
                _draftId = value;
                OnPropertyChanged(nameof(DraftId));
                // UpdateFields runs first so IsDraftOpponent and the other flags are refreshed
                // before draft visibility is toggled.
                UpdateFields();
                UserItemModel myUser = MyUserResolved;
                // Draft visibility is toggled on every DraftId change of the signed-in user, not
                // set to a given state.
                if (myUser != null && myUser.UserId == UserId) LoginService.Instance.ToggleDraftVisible();
            }
        }

        /// <summary>
        ///     Id of the group the user is in
        /// </summary>
        public Guid? GroupId
        {
            get => _groupId;

            set
            {
                // While a dummy group exists, external group updates are ignored.
                if (_dummyGroup != null) return;
                if (value.Equals(_groupId))
                    return;
                // The old group is captured before the id changes, so both groups refresh their
                // values. For example, moving from group A to group B refreshes A, then B.
                var oldGroup = Group;
                _groupId = value;

                if (oldGroup != null)
                    oldGroup.UpdateGroupValues();
                if (Group != null)
                    Group.UpdateGroupValues();

                OnPropertyChanged(nameof(GroupId));
                OnPropertyChanged(nameof(IsGrouped));
                OnPropertyChanged(nameof(UserCategory));
                OnPropertyChanged(nameof(Group));
                OnPropertyChanged(nameof(IsLeaveable));
                OnPropertyChanged(nameof(IsMyGroupLeader));
                OnPropertyChanged(nameof(IsGroupedWithPlayers));
            }
        }

        /// <summary>
        ///     Whether or not a user is in a players group
        /// </summary>
        public bool? IsGrouped
        {
            get => _isGrouped;

            set
            {
                if (_dummyGroup != null) return;
                if (value == _isGrouped)
                    return;
                _isGrouped = value;

                OnPropertyChanged(nameof(IsGrouped));
                OnPropertyChanged(nameof(IsLeaveable));
                OnPropertyChanged(nameof(UserCategory));
                OnPropertyChanged(nameof(Group));
                OnPropertyChanged(nameof(IsLeaveable));
                OnPropertyChanged(nameof(IsMyGroupLeader));

                // Only the group leader's model refreshes the group values after the grouped flag
                // changes.
                if (Group != null && IsLeader)
                    Group.UpdateGroupValues();

                OnPropertyChanged(nameof(GroupId));
                OnPropertyChanged(nameof(IsGroupedWithPlayers));
            }
        }

        /// <summary>
        ///     The count of all of the players in a group
        /// </summary>
        public int? GroupCount
        {
            get => _groupCount;

            set
            {
                // The dummy group keeps its count of 8, whatever the server sends.
                if (_dummyGroup != null) return;
                if (value == _groupCount)
                    return;
                _groupCount = value;

                OnPropertyChanged(nameof(GroupCount));
                OnPropertyChanged(nameof(UserCategory));
                OnPropertyChanged(nameof(Group));
                OnPropertyChanged(nameof(IsLeaveable));
                OnPropertyChanged(nameof(IsMyGroupLeader));
                OnPropertyChanged(nameof(IsGroupedWithPlayers));
            }
        }

        #endregion

        #region AvalonClientStatus

        private Communication.DataObject.Interfaces.AvalonCharacter _currentCharacter;

        public Communication.DataObject.Interfaces.AvalonCharacter CurrentCharacter
        {
            get => _currentCharacter;
            set
            {
                if (Equals(value, _currentCharacter))
                    return;
                _currentCharacter = value;
                OnPropertyChanged(nameof(CurrentCharacter));
                OnPropertyChanged(nameof(ConvertedCurrentCharacter));
                OnPropertyChanged(nameof(DisplayedClassName));
            }
        }

        private Communication.DataObject.Interfaces.AvalonCharacter _suggestedCharacter;

        public Communication.DataObject.Interfaces.AvalonCharacter SuggestedCharacter
        {
            get => _suggestedCharacter;
            set
            {
                if (Equals(value, _suggestedCharacter))
                    return;
                _suggestedCharacter = value;
                OnPropertyChanged(nameof(SuggestedCharacter));
                OnPropertyChanged(nameof(ConvertedSuggestCharacter));
                OnPropertyChanged(nameof(DisplayedClassName));
                // For the signed-in user, a new suggested character becomes the game service's
                // selected character login. This happens only when a login is selected and the
                // character names differ by ordinal, case-sensitive comparison. For example, "Ana"
                // and "ana" count as different and the selection is replaced.
                if (IsMyUser && value != null)
                {
                    CharacterLoginItemModel selCharacter = new()
                                                           { GameCharacter = value.ConvertTo<GameCharacterItemModel>() };
                    if (LoginService.Instance.GameService.GameLoginSettings.SelectedLogin != null &&
                        !string.Equals(LoginService.Instance.GameService.SelectedCharacterLogin?.GameCharacter?.Name,
                                       selCharacter?.GameCharacter?.Name,
                                       StringComparison.Ordinal))
                        LoginService.Instance.GameService.SelectedCharacterLogin = selCharacter;
                }
            }
        }

        private bool _isReadyLobby;

        public bool IsReadyLobby
        {
            get => _isReadyLobby;
            set
            {
                if (value == _isReadyLobby)
                    return;
                _isReadyLobby = value;
                OnPropertyChanged(nameof(IsReadyLobby));
            }
        }

        private bool _isAdmin;

        public bool IsAdmin
        {
            get => _isAdmin;
            set
            {
                if (value == _isAdmin)
                    return;
                _isAdmin = value;
                OnPropertyChanged(nameof(IsAdmin));
                // These two flags read IsAdmin, so they are re-raised on this model.
                OnPropertyChanged(nameof(IsDestroyLobbyVisible));
                OnPropertyChanged(nameof(IsPromoteToLeaderAvailable));
            }
        }

        private bool _isNotReady;

        public bool IsNotReady
        {
            get => _isNotReady;
            set
            {
                if (value == _isNotReady)
                    return;
                _isNotReady = value;
                OnPropertyChanged(nameof(IsNotReady));
            }
        }

        private bool _isReadyCheck;

        public bool IsReadyCheck
        {
            get => _isReadyCheck;
            set
            {
                if (value == _isReadyCheck)
                    return;
                _isReadyCheck = value;
                OnPropertyChanged(nameof(IsReadyCheck));
            }
        }

        private bool _isNotReadyCheck;

        public bool IsNotReadyCheck
        {
            get => _isNotReadyCheck;
            set
            {
                if (value == _isNotReadyCheck)
                    return;
                _isNotReadyCheck = value;
                OnPropertyChanged(nameof(IsNotReadyCheck));
            }
        }

        private bool _isReady;

        public bool IsReady
        {
            get => _isReady;
            set
            {
                if (value == _isReady)
                    return;
                _isReady = value;
                OnPropertyChanged(nameof(IsReady));
            }
        }

        private bool _isLookingForGroup;

        public bool IsLookingForGroup
        {
            get => _isLookingForGroup;
            set
            {
                if (value == _isLookingForGroup)
                    return;
                _isLookingForGroup = value;
                OnPropertyChanged(nameof(IsLookingForGroup));
            }
        }

        private bool _isSpectateHost;

        public bool IsSpectateHost
        {
            get => _isSpectateHost;
            set
            {
                if (value == _isSpectateHost)
                    return;
                _isSpectateHost = value;
                OnPropertyChanged(nameof(IsSpectateHost));
            }
        }

        private bool _isSpectating;

        public bool IsSpectating
        {
            get => _isSpectating;
            set
            {
                if (value == _isSpectating)
                    return;
                _isSpectating = value;
                // Stopping spectating also clears IsSpectateHost, which raises its change before
                // IsSpectating does.
                if (!value)
                    IsSpectateHost = false;
                OnPropertyChanged(nameof(IsSpectating));
            }
        }

        private EDraftRole _draftRole;

        public EDraftRole DraftRole
        {
            get => _draftRole;
            set
            {
                if (value == _draftRole)
                    return;
                _draftRole = value;
                // Each role flag is derived from DraftRole, so all of them are re-raised.
                OnPropertyChanged(nameof(DraftRole));
                OnPropertyChanged(nameof(IsTankRole));
                OnPropertyChanged(nameof(IsDpsRole));
                OnPropertyChanged(nameof(IsNukerRole));
                OnPropertyChanged(nameof(IsCcRole));
                OnPropertyChanged(nameof(IsSecondarySupportRole));
                OnPropertyChanged(nameof(IsMainSupportRole));
            }
        }

        #endregion

        private string _description;

        public string Description
        {
            get => _description;
            set
            {
                if (value == _description)
                    return;
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                if (value == _name)
                    return;
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The value lives on UserImageItemModel. The getter tolerates a null model but the setter
        /// does not, and UpdateImage runs after the new value is stored.
        /// </summary>
        public string ProfileImage
        {
            get => UserImageItemModel?.ProfileImage;
            set
            {
                if (UserImageItemModel.ProfileImage == value)
                    return;
                UserImageItemModel.ProfileImage = value;
                OnPropertyChanged(nameof(UserImageItemModel));
                UserImageItemModel.UpdateImage();
                OnPropertyChanged(nameof(ProfileImage));
            }
        }

        private string _status;


        /// <summary>
        ///     Activity performed by the user
        /// </summary>
        public string Status
        {
            get => _status;
            set
            {
                // For draft opponents, any status that starts with "In-Game" collapses to exactly
                // "In-Game", so "In-Game: X" becomes "In-Game". The check runs before the equality
                // test, so repeated detailed statuses raise no further change.
                if (IsDraftOpponent && value != null && value.StartsWith("In-Game"))
                    value = "In-Game";
                if (value == _status)
                    return;
                _status = value;
                OnPropertyChanged(nameof(Status));
                UpdateFields();

                if (IsMyUser) StateChanged?.Invoke();
            }
        }

        public Guid UserId
        {
            get => _userId;

            set
            {
                if (value.Equals(_userId))
                    return;
                _userId = value;
                OnPropertyChanged(nameof(UserId));
                // IsMyUser and IsLeaveable depend on the id, so they are re-raised with it.
                OnPropertyChanged(nameof(IsMyUser));
                OnPropertyChanged(nameof(IsLeaveable));
            }
        }

        private string _arenaNickname;

        public string ArenaNickname
        {
            get => _arenaNickname;
            set
            {
                if (value == _arenaNickname)
                    return;
                _arenaNickname = value;
                OnPropertyChanged(nameof(ArenaNickname));
            }
        }

        private DateTimeOffset _lastLogin;

        /// <summary>
        ///     The last time the user logged into the system
        /// </summary>
        public DateTimeOffset LastLogin
        {
            get => _lastLogin;
            set
            {
                // DateTimeOffset equality compares the UTC instant, so a value for the same moment
                // with a different offset raises no change.
                if (Equals(value, _lastLogin))
                    return;
                _lastLogin = value;
                OnPropertyChanged(nameof(LastLogin));
            }
        }

        public long AccentColor
        {
            // Reads 0 when there is no image model.
            get => UserImageItemModel?.AccentColor  ?? 0;
            set
            {
                if (UserImageItemModel.AccentColor == value)
                    return;
                UserImageItemModel.AccentColor = value;
                OnPropertyChanged(nameof(UserImageItemModel));
                UserImageItemModel.UpdateImage();
                OnPropertyChanged(nameof(AccentColor));
            }
        }

        #region IGuidKey

        /// <summary>
        /// The key for keyed collections is the user id, matching the equality rule.
        /// </summary>
        public Guid Key => UserId;

        #endregion


        #region SpectatorUpdate

        private bool _isSpectatingPaused;

        public bool IsSpectatingPaused
        {
            get => _isSpectatingPaused;

            set
            {
                if (value == _isSpectatingPaused)
                    return;
                _isSpectatingPaused = value;
                OnPropertyChanged(nameof(IsSpectatingPaused));
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called on each listed user by the signed-in user's CurrentLobby setter.
        /// </summary>
        private void UpdateLobbyStatus()
        {
            OnPropertyChanged(nameof(IsInviteToLobbyAvailable));
        }

        public static event Action<DraftStatus> DraftStatusUpdated;

        /// <summary>
        /// Acts on the passed user, not on this model. Any argument that is not a UserItemModel is
        /// ignored. The HTTP client is disposed after the request, and the response is not read.
        /// </summary>
        public async Task CmdPromoteToLobbyLeaderCommand(object obj)
        {
            if (obj is UserItemModel item)
            {
                using var httpClient = LoginService.Instance.GetDefaultAuthClient();
                await HttpUtil.Request<PromoteLobbyLeaderResponse>(httpClient,
                    new PromoteLobbyLeader { UserId = item.UserId }, null).ConfigureAwait(true);
            }
        }

        #endregion


        #region Private functions

        /// <summary>
        /// Determines the category the user is listed under
        /// </summary>
        private EUserCategory GetUserCategory()
        {
            // Priority is Grouped, then Friend, then connection status. For example, a friend in a
            // group of 3 is Grouped and a friend alone is Friend. A status not listed in the
            // switch stays None.
            EUserCategory userCategory = EUserCategory.None;

            if (IsGrouped.GetValueOrDefault() && GroupCount.GetValueOrDefault() > 1)
                return EUserCategory.Grouped;
            if (IsFriend)
                return EUserCategory.Friend;
            switch (UserConnectionStatus)
            {
                case EUserConnectionStatus.None:
                    userCategory = EUserCategory.None;
                    break;
                case EUserConnectionStatus.Online:
                    userCategory = EUserCategory.Online;
                    break;
                case EUserConnectionStatus.Offline:
                    userCategory = EUserCategory.Offline;
                    break;
            }

            return userCategory;
        }


        public override bool Equals(object obj)
        {
            // Compares by user id only, through the shared comparer, and returns false for null or
            // for other types.
            return UserIdComparer.Equals(this, obj as UserItemModel);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Each call raises a new event for one property name. With CallerMemberName, a call
            // without a name reports the calling member.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only raises notifications and recomputes nothing itself. Bound views re-read each flag,
        /// and reading Group runs its lookup again.
        /// </summary>
        public void UpdateFields()
        {
            OnPropertyChanged(nameof(IsAdmin));
            OnPropertyChanged(nameof(IsUserKickable));
            OnPropertyChanged(nameof(IsFriend));
            OnPropertyChanged(nameof(UserCategory));
            OnPropertyChanged(nameof(IsLeader));
            OnPropertyChanged(nameof(Group));
            OnPropertyChanged(nameof(GroupId));
            OnPropertyChanged(nameof(IsGrouped));
            OnPropertyChanged(nameof(IsMyGroupLeader));
            OnPropertyChanged(nameof(IsMyGroup));
            OnPropertyChanged(nameof(IsDraftOpponent));
            OnPropertyChanged(nameof(IsNotInMyLobby));
            OnPropertyChanged(nameof(IsInMyLobby));
            OnPropertyChanged(nameof(IsInviteToLobbyAvailable));
            OnPropertyChanged(nameof(IsJoinLobbyAvailable));
            OnPropertyChanged(nameof(IsLobbyOwner));
            OnPropertyChanged(nameof(IsDestroyLobbyVisible));
            OnPropertyChanged(nameof(IsRequestJoinGroupAvailable));
            OnPropertyChanged(nameof(IsPromoteToLeaderAvailable));
            OnPropertyChanged(nameof(IsInviteToGroupAvailable));
            OnPropertyChanged(nameof(IsIgnored));
            OnPropertyChanged(nameof(IsInvitedToLobby));
            OnPropertyChanged(nameof(IsSpectating));
        }

        #endregion
    }
}

/*
 * Keeps the client's observable group and user lists in step with the server, both by pulling full
 * lists over authenticated HTTP requests and by applying updates pushed through the subscription
 * service's status, group and chat events. Most edits to Groups and Users run inside an
 * Application dispatcher invocation, so WPF bindings see them on the UI thread. Pushed user
 * statuses are merged field by field into existing models, and users not yet listed are fetched
 * one by one and appended. Group pushes reassign members' GroupId, add, update or drop groups, and
 * open an invite dialog when the logged-in user is pending. Accepting or declining an invite posts
 * a request and then reloads all groups a second later.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using RalvoZa.Controllers;
using RalvoZa.Controllers.Game.Game;
using RalvoZa.Controllers.Group.Group;
using Welrenia.Avalon.Client.Extensions.TemplateSelector;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Group;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using DOL.Controllers;
using log4net;
using MahApps.Metro.IconPacks;
using Prism.Commands;
using ServiceStack;
using Unity;

namespace Welrenia.Avalon.Client.Services
{
    public class GroupService : SubService
    {
        /// <summary>
        /// Resolves through the app's Unity container on every access; whether callers share one
        /// object depends on how the type is registered there.
        /// </summary>
        public static GroupService Instance => App.UnityContainer.Resolve<GroupService>();

        /// <summary>
        /// Assigning a new collection raises PropertyChanged only when it differs from the current
        /// one; adds and removes inside the collection are announced by the ObservableCollection
        /// itself.
        /// </summary>
        public ObservableCollection<UserItemModel> Users
        {
            get { return users; }
            set
            {
                if (Equals(value, users)) return;
                users = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set to true while RefreshUsers is running and reset in its finally block; repeated
        /// assignments of the same value raise no notification.
        /// </summary>
        public bool IsRefreshingUsers
        {
            get { return isRefreshingUsers; }
            set
            {
                if (value == isRefreshingUsers) return;
                isRefreshingUsers = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Recomputed from Groups on every read and null when no group matches. Because it is
        /// derived, code that changes groups or the user's GroupId raises
        /// OnPropertyChanged("MyGroup") by hand.
        /// </summary>
        public GroupItemModel MyGroup => Groups.FirstOrDefault(o => o.GroupId == MyGroupId);

        /// <summary>
        /// Falls back to Guid.Empty when there is no login service or no logged-in user, so MyGroup
        /// then matches only a group whose id is Guid.Empty.
        /// </summary>
        public Guid MyGroupId => _loginService?.MyUser?.GroupId ?? Guid.Empty;

        /// <summary>
        /// Built lazily on first read and reused afterwards; it calls CmdRefreshGroup with the
        /// default argument, i.e. a GroupId of Guid.Empty in the request.
        /// </summary>
        public DelegateCommand RefreshGroup => refreshGroup ??= new DelegateCommand(async () => await CmdRefreshGroup());

        public SubscriptionService SubscriptionService { get; }

        private readonly LoginService _loginService;
        private readonly GameService _gameService;
        /// <summary>
        /// Logger named after the declaring type, found through reflection on the current method.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        private bool isRefreshingUsers;
        private DelegateCommand refreshGroup;
        
        /// <summary>
        /// Shared state read by MyGroup, RefreshUsers and the push handlers, and emptied on Logout.
        /// </summary>
        public ObservableCollection<GroupItemModel> Groups { get; set; } = new();
        private ObservableCollection<UserItemModel> users = new();

        /// <summary>
        /// Attaches the three subscription handlers here, so from construction on, pushed status,
        /// group and chat events feed this instance's lists.
        /// </summary>
        public GroupService(LoginService loginService, GameService gameService, SubscriptionService subscriptionService)
        {
            SubscriptionService = subscriptionService;
            _loginService = loginService;
            _gameService = gameService;

            SubscriptionService.ClientStatusChange += SubscriptionServiceOnClientStatusChange;
            SubscriptionService.GroupUpdateRequested += SubscriptionServiceOnGroupUpdateRequested;
            SubscriptionService.ChatResponseReceived += SubscriptionServiceOnChatResponseReceived;
        }

        /// <summary>
        /// Reloads all groups. Dispatcher.Invoke with an async lambda returns that lambda's Task,
        /// so awaiting it waits for the HTTP call and the list rebuild, which resume on the UI
        /// thread.
        /// </summary>
        public async Task CmdRefreshGroup(Guid groupId = default)
        {
            try
            {
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    using var cl = _loginService.GetDefaultAuthClient();
                    // The property pattern only continues when a non-null response comes back; a
                    // null response leaves Groups untouched.
                    if (await HttpUtil.Request<ListGroupResponse>(cl, new ListGroup { GroupId = groupId }) is { } resp)
                    {
                        // While a group with DummyGroupId is in the list, the fetched groups are
                        // discarded and Groups stays as it is.
                        if (Groups.Any(o => o.GroupId == DummyGroupId)) return;
                        // Clearing before refilling means groups the server no longer returns
                        // disappear. Each group is added before UpdateGroupValues runs on it.
                        Groups.Clear();
                        foreach (var grp in resp.Groups.Select(o => o.ConvertTo<GroupItemModel>()).ToList())
                        {
                            Groups.Add(grp);
                            grp.UpdateGroupValues();
                        }
                    }
                });
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed; if it happens mid-loop, Groups keeps only
                // the groups added so far.
                _log?.Warn(e);
            }
        }

        /// <summary>
        /// Compared by value against group ids in CmdRefreshGroup and in the group push handler,
        /// where it also exempts that group from removal when it has no members.
        /// </summary>
        public static Guid DummyGroupId = Guid.Parse("c152ef90-dddb-4473-b1b7-ef28f0ec1ec1");

        /// <summary>
        /// Shows the invite notification for a group the user is pending in. A resolved
        /// GroupInviteDialogViewModel is reused when it already has a View; otherwise a fresh view
        /// is resolved and pointed at the group.
        /// </summary>
        private async Task HandlePendingInvite(ApiAvalonGroup group, GroupItemModel convertedGroup)
        {
            await ThreadUtil.InvokeIfNecessary(async () =>
            {
                var model = App.UnityContainer.Resolve<GroupInviteDialogViewModel>();
                GroupInviteDialogView view = null;
                // Falls back to resolving a new view when the model or its View is null, so view
                // is never left null on the normal path.
                if (model != null && model.View != null)
                {
                    model.GroupId = convertedGroup.GroupId;
                    model.Group.GroupChanged();
                    view = model.View;
                }
                else
                {
                    view = App.UnityContainer.Resolve<GroupInviteDialogView>();
                    view.Model.GroupId = convertedGroup.GroupId;
                }

                // Accept and decline run their HTTP work through Task.Run, off the UI thread. The
                // duplication key is built from the group id, so id X gives "X+INVITE" and
                // repeated invites for one group share a key.
                var message = new DialogMessageItemModel()
                {
                    IsNotificationAlert = true,
                    IsDialogButtonShowing = false,
                    DeclineAction = async () => { await Task.Run(async () => { await DeclineGroupInvite(convertedGroup); }); },
                    AffirmAction = async () => { await Task.Run(async () => { await AcceptGroupInvite(convertedGroup); }); },
                    FontSize = 20,
                    DuplicationKey = $"{group.GroupId}+INVITE",
                    CustomContent = view,
                    Header = convertedGroup?.Leader?.Name + " invited you to a group.",
                    Icon = new PackIconMaterial { Kind = PackIconMaterialKind.AccountGroup },
                    Message = "Do you wish to join?",
                    IsReplacingDuplicate = true
                };
                // Notifies the group model before the dialog opens, so the header and custom
                // content see current group data.
                convertedGroup.GroupChanged();
                await ApplicationCommands.OpenDialog(message, true);
            });
        }

        /// <summary>
        /// Sends the logged-in user's id and the group id; only a response with Success true
        /// triggers the reload.
        /// </summary>
        private async Task DeclineGroupInvite(GroupItemModel convertedGroup)
        {
            using var client = _loginService.GetDefaultAuthClient();
            if (await HttpUtil.Request<CancelGroupInviteResponse>(client, new CancelGroupInvite
                {
                    UserId = _loginService.MyUser.UserId,
                    GroupId = convertedGroup.GroupId
                }) is { Success: true })
            {
                // Waits one second, then reloads the full group list; a failed or null response
                // reloads nothing.
                await Task.Delay(1000);
                await CmdRefreshGroup();
            }
        }

        /// <summary>
        /// Only the group id is sent; on Success the same one-second wait and full group reload
        /// follow.
        /// </summary>
        private async Task AcceptGroupInvite(GroupItemModel convertedGroup)
        {
            using var client = _loginService.GetDefaultAuthClient();
            if (await HttpUtil.Request<AcceptGroupInviteResponse>(client, new AcceptGroupInvite()
                {
                    GroupId = convertedGroup.GroupId
                }) is { Success: true })
            {
                await Task.Delay(1000);
                await CmdRefreshGroup();
            }
        }

        /// <summary>
        /// Case-insensitive invariant comparison that returns the first matching user, or null when
        /// none matches.
        /// </summary>
        public UserItemModel GetUserFromName(string player)
        {
            return Users.FirstOrDefault(o => o.Name.Equals(player, StringComparison.InvariantCultureIgnoreCase));
        }

        public override void Login()
        {
        }

        /// <summary>
        /// Only the group list is cleared; Users keeps its entries until the next RefreshUsers.
        /// </summary>
        public override void Logout()
        {
            Groups.Clear();
        }

        public override void OnGameStart()
        {
        }

        /// <summary>
        /// Rebuilds Users as the logged-in user followed by every other user the server returns,
        /// ordered by UserCategory. Nothing happens when no user is logged in.
        /// </summary>
        public async Task RefreshUsers()
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                if (_loginService?.MyUser != null)
                {
                    IsRefreshingUsers = true;
                    try
                    {
                        using var cl = _loginService.GetDefaultAuthClient();
                        var resp = await HttpUtil.Request<GetUsersResponse>(cl, new GetUsers
                        {
                            IncludeStatus = true
                        });
                        // A null response or user list leaves friendsList null, so Users ends up
                        // holding only the logged-in user.
                        var friendsList = resp?.Users?.ConvertTo<List<UserItemModel>>()
                            .OrderBy(o => o.UserCategory)
                            .ToList();

                        // Remove current user from the list
                        var currentUser = friendsList?.FirstOrDefault(o => o.UserId == _loginService.MyUser.UserId);
                        // The server's copy of the logged-in user is taken out of the friends
                        // list, so it is not shown twice; it is still passed below to merge its
                        // profile data.
                        if (currentUser != null) friendsList?.Remove(currentUser);

                        if (Users != null)
                        {
                            // The list is cleared and refilled, but the logged-in user's existing
                            // object is put back, so anything bound to MyUser keeps the same
                            // instance.
                            Users.Clear();

                            // Update user from users list
                            if (_loginService.MyUser != null)
                            {
                                // The group is looked up before UpdatedMyUser runs, then refreshed
                                // once the user is back in Users.
                                var currentGroup = Groups.FirstOrDefault(o => o.GroupId == _loginService.MyUser.GroupId);
                                UpdatedMyUser(_loginService.MyUser, currentUser);
                                Users.Add(_loginService.MyUser);
                                currentGroup?.UpdateGroupValues();
                            }

                            if (friendsList != null)
                            {
                                // Friends are appended after the logged-in user and keep their
                                // UserCategory order.
                                Users.AddRange(friendsList);
                                foreach (var aUser in friendsList)
                                {
                                    aUser.UpdateFields();

                                    // Marks friends whose id is in my group's pending list;
                                    // MyGroup is recomputed from Groups on each of these reads.
                                    if (MyGroup?.PendingIds != null && MyGroup.PendingIds.Contains(aUser.UserId))
                                    {
                                        aUser.IsInvited = true;
                                    }
                                }

                                if (_loginService.MyUser != null)
                                    _loginService.MyUser.UpdateFields();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the exception message is logged; Users may be left cleared or
                        // partly filled.
                        _log.Warn(e.Message);
                    }
                    finally
                    {
                        // Runs on success and on failure, so the busy flag never stays set.
                        IsRefreshingUsers = false;
                    }
                }
            });
        }

        /// <summary>
        /// Builds twelve fixed sample users with fresh random ids. Random.Next(0, max) excludes its
        /// upper bound, so each ArenaRank is cast from a number between 0 and 29.
        /// </summary>
        private static List<UserItemModel> GenerateFakeFriends()
        {
            var rnd = new Random();
            var max = 30;
            return new List<UserItemModel>
            {
                new()
                {
                    Name = "PlayerAlpha", Description = "", Status = "Main Menu", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Online,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerBravo", Description = "", Status = "Playing 2D Fighter", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Online,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerCharlie", Description = "", Status = "", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Offline,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerDelta", Description = "", Status = "", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Offline,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerEcho", Description = "", Status = "", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Offline,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerFoxtrot", Description = "", Status = "", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Offline,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerGolf", Description = "", Status = "", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Offline,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerHotel", Description = "", Status = "", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Offline,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerIndia", Description = "", Status = "", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Offline,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerJuliet", Description = "", Status = "", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Offline,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerKilo", Description = "", Status = "", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Offline,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                },
                new()
                {
                    Name = "PlayerLima", Description = "", Status = "Spectating a Game", UserId = Guid.NewGuid(),
                    UserConnectionStatus = EUserConnectionStatus.Online,
                    ArenaRank = (EAccountRank)rnd.Next(0, max)
                }
            };
        }
        
        /// <summary>
        /// Copies each field of the pushed status that differs onto the user and returns whether
        /// anything changed. For nullable fields in the status, null means no value was sent and
        /// the current value is kept.
        /// </summary>
        private bool UpdateStatus(UserItemModel matchingUser, StatusClientUpdates status)
        {
            var anyChange = false;
            // Example: a status with DraftId null leaves the user's DraftId as it is; a status
            // with a different non-null DraftId overwrites it and sets the result to true.
            if (status.DraftId != null && matchingUser.DraftId != status.DraftId)
            {
                matchingUser.DraftId = status.DraftId.Value;
                anyChange = true;
            }
            if (matchingUser.DraftRole != status.DraftRole)
            {
                matchingUser.DraftRole = status.DraftRole;
            }
            if (matchingUser.IsReadyLobby != status.IsReadyLobby)
            {
                matchingUser.IsReadyLobby = status.IsReadyLobby;
                anyChange = true;
            }
            if (status.ArenaId != null && matchingUser.ArenaId != status.ArenaId)
            {
                matchingUser.ArenaId = status.ArenaId.Value;
                anyChange = true;
            }

            if (status.LobbyId != null && matchingUser.LobbyId != status.LobbyId)
            {
                matchingUser.LobbyId = status.LobbyId.Value;
                anyChange = true;
            }

            if (status.InArena != null &&
                matchingUser.InArena != status.InArena)
            {
                matchingUser.InArena = status.InArena.Value;
                anyChange = true;
            }

            if (matchingUser.IsAdmin != status.IsAdmin)
            {
                matchingUser.IsAdmin = status.IsAdmin;
                anyChange = true;
            }

            if (status.GroupCount != null &&
                matchingUser.GroupCount != status.GroupCount)
            {
                matchingUser.GroupCount = status.GroupCount.Value;
                anyChange = true;
            }

            if (matchingUser.IsSpectating != status.IsSpectating)
            {
                matchingUser.IsSpectating = status.IsSpectating;
                anyChange = true;
            }

            if (status.IsGrouped != null && matchingUser.IsGrouped != status.IsGrouped)
            {
                matchingUser.IsGrouped = status.IsGrouped.Value;
                anyChange = true;
            }

            if (matchingUser.LastLogin != status.LastLogin)
            {
                // Falls back to DateTimeOffset.MinValue when the status carries no LastLogin
                // value.
                matchingUser.LastLogin = status?.LastLogin ?? DateTimeOffset.MinValue;
                anyChange = true;
            }

            if (matchingUser.SuggestedCharacter != status.SuggestedCharacter)
            {
                matchingUser.SuggestedCharacter = status.SuggestedCharacter;
                anyChange = true;
            }

            if (matchingUser.CurrentCharacter != status.CurrentCharacter)
            {
                matchingUser.CurrentCharacter = status.CurrentCharacter;
                anyChange = true;
            }

            if (matchingUser.IsReady != status.IsReady)
            {
                matchingUser.IsReady = status.IsReady;
                anyChange = true;
            }

            if (matchingUser.IsLookingForGroup != status.IsLookingForGroup)
            {
                matchingUser.IsLookingForGroup = status.IsLookingForGroup;
                anyChange = true;
            }

            if (matchingUser.IsNotReady != status.IsNotReady)
            {
                matchingUser.IsNotReady = status.IsNotReady;
                anyChange = true;
            }

            if (matchingUser.IsNotReadyCheck != status.IsNotReadyCheck)
            {
                matchingUser.IsNotReadyCheck = status.IsNotReadyCheck;
                anyChange = true;
            }

            if (matchingUser.IsReadyCheck != status.IsReadyCheck)
            {
                matchingUser.IsReadyCheck = status.IsReadyCheck;
                anyChange = true;
            }

            if (status.GroupId != null && matchingUser.GroupId != status.GroupId)
            {
                matchingUser.GroupId = status.GroupId.Value;
                anyChange = true;
            }

            if (matchingUser.Status != status.Status)
            {
                matchingUser.Status = status.Status;
                anyChange = true;
            }

            // A null ConnectionStatus keeps the current online or offline state rather than
            // resetting it.
            if (status.ConnectionStatus != null &&
                matchingUser.UserConnectionStatus != status.ConnectionStatus)
            {
                matchingUser.UserConnectionStatus = status.ConnectionStatus.Value;
                anyChange = true;
            }

            return anyChange;
        }

        /// <summary>
        /// Applies a status to the logged-in user; on a change it raises MyGroup, since GroupId may
        /// have moved, and refreshes the user's derived fields.
        /// </summary>
        private bool HandleMyUserUpdates(StatusClientUpdates status)
        {
            var didUpdate = UpdateStatus(_loginService.MyUser, status);
            if (didUpdate)
            {
                OnPropertyChanged("MyGroup");
                _loginService.MyUser.UpdateFields();
            }

            return didUpdate;
        }

        /// <summary>
        /// Raised at the end of UpdatedMyUser, unless that method returns early because the game
        /// service is inactive.
        /// </summary>
        public event Action MyUserUpdated;

        /// <summary>
        /// Merges server profile data into the existing MyUser object rather than replacing it,
        /// then handles pending dialogs and the selected game character. incoming is null when only
        /// a status push is applied.
        /// </summary>
        private void UpdatedMyUser(UserItemModel preserved, UserItemModel incoming = null)
        {
            if (incoming != null)
            {
                preserved.Name = incoming.Name;
                preserved.ArenaNickname = incoming.ArenaNickname;
                // Comes from the nested image model and becomes null when that model or its image
                // is missing. UpdateFields runs before ArenaId is copied.
                preserved.ProfileImage = incoming?.UserImageItemModel?.ProfileImage;
                preserved.UpdateFields();
                preserved.ArenaId = incoming.ArenaId;
            }

            // Clears the pending flag before opening, so it fires once per pending set, and only
            // while the user is not in an arena.
            if (preserved.InArena == false &&
                _loginService.HasPendingDialogs)
            {
                _loginService.HasPendingDialogs = false;
                ApplicationCommands.OpenDialog(null, false);
            }

            // Acts when the server reports a current character whose name differs from the
            // character selected in the game service.
            if (preserved.CurrentCharacter?.Name != null &&
                preserved.CurrentCharacter?.Name != _gameService?.SelectedCharacterLogin?.GameCharacter?.Name)
            {
                // With the game service inactive the method returns here, so neither the character
                // is selected nor MyUserUpdated raised.
                if (!_loginService.GameService.IsActive) return;
                SelectAvalonCharacter(preserved.CurrentCharacter);
            }

            MyUserUpdated?.Invoke();
        }

        /// <summary>
        /// Finds the first account with a character login of exactly this name, makes it the
        /// selected login, and returns true when a matching character login is found in it. It
        /// returns false without settings or with a blank name.
        /// </summary>
        public bool SelectAvalonCharacter(AvalonCharacter avalonCharacter)
        {
            if (_loginService.GameLoginSettings != null)
            {
                if (!string.IsNullOrWhiteSpace(avalonCharacter?.Name))
                {
                    var login = _loginService?.Accounts
                        ?.FirstOrDefault(o => o.CharacterLogins
                            .Any(c => c.GameCharacter != null && c.GameCharacter.Name == avalonCharacter?.Name));
                    if (login != null)
                    {
                        _loginService.GameLoginSettings.SelectedLogin = login;

                        // This second search ignores case, so it also finds the entry the
                        // exact-name search above matched.
                        var loginItemModel = login?
                            .CharacterLogins?
                            .FirstOrDefault(o =>
                                o?.GameCharacter != null &&
                                string.Equals(o.GameCharacter.Name, avalonCharacter?.Name,
                                    StringComparison.InvariantCultureIgnoreCase));

                        // A character login already selected in the game service is left alone,
                        // yet the method still returns true when a match exists.
                        if (_gameService.SelectedCharacterLogin == null)
                        {
                            _gameService.SelectedCharacterLogin = loginItemModel;
                        }

                        return loginItemModel != null;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fetches the ban list and sets IsBanned on every user in Users, true or false, on the UI
        /// thread. A failed request or response leaves all flags unchanged.
        /// </summary>
        public async Task RefreshBans()
        {
            ListAvalonBanUsersResponse resp = null;
            try
            {
                using var cl = _loginService.GetDefaultAuthClient();
                resp = await HttpUtil.Request<ListAvalonBanUsersResponse>(cl, new ListAvalonBanUsers());
                if (resp != null && resp.Success)
                {
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        foreach (var user in Users)
                        {
                            user.IsBanned = resp.BannedUserIds.Contains(user.UserId);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                _log.Warn(e.Message);
            }
        }

        /// <summary>
        /// Remembers the sender of the last direct message from someone else. A sender not found in
        /// Users sets LastWhisperer to null, and any exception is ignored.
        /// </summary>
        private void SubscriptionServiceOnChatResponseReceived(Guid arg1, ChatMessageItemModel chatMessage)
        {
            try
            {
                if (_loginService.MyUser != null)
                {
                    if (chatMessage.MessageType == EChatMessageType.DirectMsg)
                    {
                        if (chatMessage.UserId != _loginService.MyUser.UserId)
                        {
                            _loginService.LastWhisperer = Users.FirstOrDefault(o => o.UserId == chatMessage.UserId);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies a pushed group on the UI thread: member GroupIds are fixed first, then the group
        /// itself is added, updated or removed, and finally MyGroup and a possible invite are
        /// handled.
        /// </summary>
        private async void SubscriptionServiceOnGroupUpdateRequested(ApiAvalonGroup group)
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                var updatedGroup = group.ConvertTo<GroupItemModel>();

                // Users still marked as in this group but no longer among its members get
                // Guid.Empty as their GroupId.
                foreach (var up in Users.Where(user => user.GroupId == updatedGroup.GroupId &&
                                                       !updatedGroup.UserIds.Contains(user.UserId)))
                {
                    up.GroupId = Guid.Empty;
                }

                // Every listed member found in Users is pointed at this group; member ids missing
                // from Users are skipped.
                foreach (var memberId in updatedGroup.UserIds)
                {
                    var lastUser = Users.FirstOrDefault(o => o.UserId == memberId);
                    if (lastUser != null)
                        if (lastUser.GroupId != updatedGroup.GroupId)
                            lastUser.GroupId = updatedGroup.GroupId;
                }

                // Matched on the pushed group's id; null means the group is new to this client.
                var last = Groups.FirstOrDefault(o => o.GroupId == group.GroupId);

                // Add group if not available
                if (last == null)
                {
                    Groups.Add(updatedGroup);
                    updatedGroup?.UpdateGroupValues();
                }
                else
                {
                    // Values are copied into the existing model rather than swapping instances, so
                    // views bound to it stay attached.
                    last.GroupId = updatedGroup.GroupId;
                    last.LeaderId = updatedGroup.LeaderId;
                    last.UserIds = updatedGroup.UserIds;
                    last.GroupSize = updatedGroup.GroupSize;
                    last.PendingIds = updatedGroup.PendingIds;
                    last.UpdateGroupValues();

                    // A group left with no members is dropped, unless it is the DummyGroupId
                    // group.
                    if (last.UserIds.Count == 0 && last.GroupId != DummyGroupId)
                        Groups.Remove(last);
                }

                // Runs only for a group that already existed; a newly added group got
                // UpdateGroupValues above instead.
                last?.GroupChanged();

                // MyGroup is raised either way; only when the logged-in user is not a member is
                // the pending list checked.
                if (group.UserIds.Any(o => o == _loginService.MyUser.UserId))
                {
                    OnPropertyChanged("MyGroup");
                }
                else
                {
                    OnPropertyChanged("MyGroup");
                    if (group.PendingIds.Any(o => o == _loginService.MyUser.UserId))
                    {
                        // Looked up again from Groups, so a group just removed for being empty
                        // yields null and no dialog is shown.
                        var pendingGroup = Groups.FirstOrDefault(o => o.GroupId == group.GroupId);
                        if (pendingGroup != null && _loginService.IsLoggedIn)
                        {
                            await HandlePendingInvite(group, pendingGroup);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Applies a batch of pushed user statuses. Own and known users are merged in place;
        /// unknown ids are fetched afterwards, legacy ones through a separate request, and the
        /// results appended to Users.
        /// </summary>
        private async void SubscriptionServiceOnClientStatusChange(ClientStatusChange statusUpdate)
        {
            try
            {
                // Without a running Application dispatcher, the whole batch is skipped.
                if (Application.Current?.Dispatcher != null)
                {
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        var guId = _loginService?.MyUser?.UserId;
                        if (guId != null)
                        {
                            var preserved = new List<Guid>();
                            var preservedLegacy = new List<Guid>();
                            var newUsers = new List<UserItemModel>();

                            foreach (var status in statusUpdate.StatusClientUpdates)
                            {
                                // guId is a nullable Guid, so this lifted comparison is true only
                                // for the logged-in user's id.
                                var matchesCurrentUser = status.UserId == guId;
                                if (_loginService.MyUser != null && matchesCurrentUser)
                                {
                                    HandleMyUserUpdates(status);
                                    UpdatedMyUser(_loginService.MyUser);
                                    continue;
                                }

                                var matchingUser = Users.FirstOrDefault(o => o.UserId == status.UserId);
                                if (matchingUser != null)
                                {
                                    var hasUpdate = UpdateStatus(matchingUser, status);
                                    // Leaders are refreshed even without a field change, which
                                    // also updates their group's values.
                                    if (hasUpdate || matchingUser.IsLeader)
                                    {
                                        OnPropertyChanged("MyGroup");
                                        matchingUser.UpdateFields();
                                        OnPropertyChanged("Users");
                                        matchingUser.Group?.UpdateGroupValues();
                                    }

                                    continue;
                                }

                                if (status.IsLegacy)
                                {
                                    preservedLegacy.Add(status.UserId);
                                    continue;
                                }

                                preserved.Add(status.UserId);
                            }

                            // Each unknown id costs one sequential request with its own client, so
                            // five unknown ids mean five awaited calls in order.
                            foreach (var preservedId in preserved)
                            {
                                using var client = _loginService.GetDefaultAuthClient();

                                var resp = await HttpUtil.Request<GetUserResponse>(client, new GetUser()
                                {
                                    UserId = preservedId
                                });
                                // Keeps only the first user returned for a given id, even if both
                                // the normal and legacy lookups return it.
                                if (resp?.User != null &&
                                    newUsers.All(o => o.UserId != resp.User.UserId))
                                {
                                    newUsers.Add(resp.User.ConvertTo<UserItemModel>());
                                }
                            }

                            foreach (var legacyId in preservedLegacy)
                            {
                                using var client = _loginService.GetDefaultAuthClient();

                                var resp = await HttpUtil.Request<GetLegacyUserResponse>(client, new GetLegacyUser()
                                {
                                    LegacyUserId = legacyId
                                });
                                if (resp?.User != null &&
                                    newUsers.All(o => o.UserId != resp.User.UserId))
                                {
                                    newUsers.Add(resp.User.ConvertTo<UserItemModel>());
                                }
                            }

                            // Legacy updates
                            var missingUsers = new List<UserItemModel>();
                            // Removes placeholder entries whose UserId is Guid.Empty and whose
                            // name matches a fetched legacy user exactly. Example: an entry "Echo"
                            // with an empty id is replaced, while "echo" is kept.
                            foreach (var legacy in newUsers.Where(o => o.IsLegacy))
                            {
                                var matchingUser = Users.Where(o => o.UserId == Guid.Empty).FirstOrDefault(o =>
                                    string.Equals(o.Name, legacy.Name, StringComparison.Ordinal));

                                if (matchingUser != null)
                                    missingUsers.Add(matchingUser);
                            }

                            foreach (var missingUser in missingUsers)
                            {
                                Users.Remove(missingUser);
                            }

                            // Adds fetched users not already in Users, skipping the logged-in
                            // user, and refreshes their derived fields after adding.
                            if (newUsers.Count > 0)
                                foreach (var newUser in newUsers.Where(o => Users.All(u => u.UserId != o.UserId)))
                                    if (newUser.UserId != guId)
                                    {
                                        Users.Add(newUser);
                                        newUser.UpdateFields();
                                    }
                        }
                    });
                }
            }
            catch (Exception e)
            {
                // The full exception is logged; updates applied before the failure stay in place.
                _log?.Warn(e);
            }
        }
    }
}

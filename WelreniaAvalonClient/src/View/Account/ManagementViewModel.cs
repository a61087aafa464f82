/*
 * Drives an account-management screen: it lists users from the group service in a sorted, grouped
 * and filterable view, loads the selected user's details, linked accounts and permissions (and,
 * for role entries, server properties and features) from the server, and sends edits back.
 * Selecting a user through ManagementUser starts HandleUserChanged, which fills the shared
 * ManagementUserItemModel that the save, reset, discard and avatar commands then read and change.
 * Save only sends anything while that model's IsDirty is set, so edits must mark it first. Ban,
 * delete and save-with-image actions finish by reloading users and bans and refreshing the user
 * view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using RalvoZa.Controllers.Game.Game;
using RalvoZa.Controllers.Group;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Prism.Commands;
using log4net;
using ServiceStack;
using ServiceStack.Text.Common;

namespace Welrenia.Avalon.Client.View.Account
{
    public class ManagementViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Logger named after the declaring type; warnings from avatar loading and saving go here.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public ApplicationCommands ApplicationCommands { get; }
        /// <summary>
        /// Each command field below is created on first read of its property through ??= and the
        /// same instance is reused afterwards, so bindings see a stable command.
        /// </summary>
        private DelegateCommand<object> _banUserCommand;

        public DelegateCommand<object> BanUserCommand
        {
            get
            {
                // The async lambda wraps the Task-returning handler so it fits the command's
                // delegate; the bound parameter is passed through to the handler.
                return _banUserCommand ??= new DelegateCommand<object>(async (o) => await CmdBanUserCommand(o));
            }
        }

        private DelegateCommand _chooseAvatarCommand;

        public DelegateCommand ChooseAvatarCommand
        {
            get
            {
                return _chooseAvatarCommand ??= new DelegateCommand(async () => await CmdChooseAvatarCommand());
            }
        }

        private DelegateCommand _clearAvatarCommand;

        public DelegateCommand ClearAvatarCommand
        {
            get
            {
                return _clearAvatarCommand ??= new DelegateCommand(async () => await CmdClearAvatarCommand());
            }
        }

        private DelegateCommand _deleteUserCommand;

        public DelegateCommand DeleteUserCommand
        {
            get
            {
                return _deleteUserCommand ??= new DelegateCommand( async () => await CmdDeleteUserCommand());
            }
        }
        public DialogCoordinator DialogCoordinator { get; }

        private DelegateCommand _discardCommand;

        public DelegateCommand DiscardCommand
        {
            get
            {
                return _discardCommand ??= new DelegateCommand(async () => await CmdDiscardCommand());
            }
        }

        /// <summary>
        /// Source of the user and ban lists; the user view is built over its Users collection in
        /// the constructor.
        /// </summary>
        private GroupService _groupService;

        public GroupService GroupService
        {
            get
            {
                return _groupService;
            }
            private set
            {
                if (Equals(value, _groupService))
                {
                    return;
                }

                _groupService = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Chooses the secondary sort key in AdjustSorting: true sorts by name, false by most
        /// recent login.
        /// </summary>
        bool _isByUsernameSorted;

        public bool IsByUsernameSorted
        {
            get
            {
                return _isByUsernameSorted;
            }
            set
            {
                if (value == _isByUsernameSorted)
                {
                    return;
                }

                _isByUsernameSorted = value;
                OnPropertyChanged();
            }
        }

        bool _isLoading;

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                if (value == _isLoading)
                {
                    return;
                }

                _isLoading = value;
                OnPropertyChanged();
            }
        }
        private bool _isPaneOpen;

        public bool IsPaneOpen
        {
            get
            {
                return _isPaneOpen;
            }
            set
            {
                if (value == _isPaneOpen)
                {
                    return;
                }

                _isPaneOpen = value;
                OnPropertyChanged();
            }
        }
       
        /// <summary>
        /// Sent as the SaveDb flag of the server-properties update when a role entry is saved.
        /// </summary>
        private bool _isServerPropertySaveDb;

        public bool IsServerPropertySaveDb
        {
            get
            {
                return _isServerPropertySaveDb;
            }
            set
            {
                if (value == _isServerPropertySaveDb)
                {
                    return;
                }

                _isServerPropertySaveDb = value;
                OnPropertyChanged();
            }
        }
        private bool _isShowingDetails;

        public bool IsShowingDetails
        {
            get
            {
                return _isShowingDetails;
            }
            set
            {
                if (value == _isShowingDetails)
                {
                    return;
                }

                _isShowingDetails = value;
                OnPropertyChanged();
            }
        }

        private LoginService _loginService;

        public LoginService LoginService
        {
            get
            {
                return _loginService;
            }
            set
            {
                if (Equals(value, _loginService))
                {
                    return;
                }

                _loginService = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The user currently being edited; every command that reads or writes a selected user goes
        /// through this value.
        /// </summary>
        private ManagementUserItemModel _managementUser;


        public ManagementUserItemModel ManagementUser
        {
            get
            {
                return _managementUser;
            }
            set
            {
                // Assigning the same instance again does nothing, so reselecting the current entry
                // does not reload it.
                if (Equals(value, _managementUser))
                {
                    return;
                }

                _managementUser = value;
                OnPropertyChanged();
                // Loading starts on a thread-pool task after the change is raised;
                // HandleUserChanged itself moves back onto the UI dispatcher.
                Task.Run(async () => HandleUserChanged());
            }
        }

        /// <summary>
        /// Built in the constructor over GroupService.Users; AdjustSorting and the filter handler
        /// work on this instance.
        /// </summary>
        public CollectionViewSource ManagementUsersCollectionViewSource { get; set; }

        private DelegateCommand _refreshCommand;

        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ??= new DelegateCommand(async () => await CmdRefreshCommand());
            }
        }

        private DelegateCommand _resetDefaultCommand;

        public DelegateCommand ResetDefaultCommand
        {
            get
            {
                return _resetDefaultCommand ??= new DelegateCommand(async () => await CmdResetDefaultCommand());
            }
        }

        /// <summary>
        /// One entry per management role id, built once by LoadRoleUser in the constructor.
        /// </summary>
        ObservableCollection<UserItemModel> _roleUsers;

        public ObservableCollection<UserItemModel> RoleUsers
        {
            get
            {
                return _roleUsers;
            }
            set
            {
                if (Equals(value, _roleUsers))
                {
                    return;
                }

                _roleUsers = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _saveCommand;

        public DelegateCommand SaveCommand
        {
            get
            {
                return _saveCommand ??= new DelegateCommand(async () => await CmdSaveCommand());
            }
        }

        private object _selectedCategoryItem;

        public object SelectedCategoryItem
        {
            get
            {
                return _selectedCategoryItem;
            }
            set
            {
                // Picking the already selected category still reopens the pane when it is
                // non-null, so a closed pane can be shown again by clicking the same item.
                if (Equals(value, _selectedCategoryItem))
                {
                    if(value != null) IsPaneOpen = true;
                    return;
                }

                _selectedCategoryItem = value;
                OnPropertyChanged();
                IsPaneOpen = true;
            }
        }

        private LoginAccountItemModel _selectedClientAccount;


        public LoginAccountItemModel SelectedClientAccount
        {
            get
            {
                return _selectedClientAccount;
            }
            set
            {
                if (Equals(value, _selectedClientAccount))
                {
                    return;
                }

                _selectedClientAccount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Created at field initialisation so the constructor can attach the filter handler before
        /// any source is assigned.
        /// </summary>
        private CollectionViewSource _serverPropertiesCollectionViewSource = new CollectionViewSource();

        public CollectionViewSource ServerPropertiesCollectionViewSource
        {
            get
            {
                return _serverPropertiesCollectionViewSource;
            }
            set
            {
                if (Equals(value, _serverPropertiesCollectionViewSource))
                {
                    return;
                }

                _serverPropertiesCollectionViewSource = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Text matched by ServerPropertiesCollectionViewSourceOnFilter; changing it refreshes the
        /// view so the filter runs again.
        /// </summary>
        string _serverPropertyFilterText;

        public string ServerPropertyFilterText
        {

            get
            {
                return _serverPropertyFilterText;
            }
            set
            {
                if (value == _serverPropertyFilterText)
                {
                    return;
                }

                _serverPropertyFilterText = value;
                OnPropertyChanged();
                var view = ServerPropertiesCollectionViewSource;
                // The view can be replaced through its public setter, so it is checked before
                // refreshing.
                if (view != null)
                {
                    ControlUtil.RefreshView(view, nameof(ServerPropertyFilterText));
                }
            }
        }

        private DelegateCommand _toggleAdminCommand;

        public DelegateCommand ToggleAdminCommand
        {
            get
            {
                return _toggleAdminCommand ??= new DelegateCommand(async () => await CmdToggleAdminCommand());
            }
        }

        private DelegateCommand _toggleUserSortCommand;

        public DelegateCommand ToggleUserSortCommand
        {
            get
            {
                return _toggleUserSortCommand ??= new DelegateCommand(async () => await CmdToggleUserSortCommand());
            }
        }
        /// <summary>
        /// Text matched against user names and ids by ManagementUsersCollectionViewSourceOnFilter.
        /// </summary>
        string _userFilterText;

        public string UserFilterText
        {
            get
            {
                return _userFilterText;
            }
            set
            {
                if (value == _userFilterText)
                {
                    return;
                }

                _userFilterText = value;
                OnPropertyChanged();
                // Refreshing re-applies the filter, since the view does not track this text on its
                // own.
                ControlUtil.RefreshView(ManagementUsersCollectionViewSource, nameof(UserFilterText));
            }
        }

        public ManagementViewModel(DialogCoordinator dialogCoordinator, ApplicationCommands applicationCommands, LoginService loginService, GroupService groupService)
        {
            // Role entries do not depend on the injected services, so they can be built before
            // those are stored.
            LoadRoleUser();
            ServerPropertiesCollectionViewSource.Filter += ServerPropertiesCollectionViewSourceOnFilter;
            DialogCoordinator = dialogCoordinator;
            ApplicationCommands = applicationCommands;
            LoginService = loginService;
            GroupService = groupService;
            // Must follow the GroupService assignment because it reads GroupService.Users, and
            // must precede AdjustSorting, which works on this view.
            ManagementUsersCollectionViewSource = new CollectionViewSource { Source = GroupService.Users };

            AdjustSorting();
            // Live shaping follows UserCategory, so a user whose category changes moves to its new
            // group and position without a manual refresh.
            ManagementUsersCollectionViewSource.LiveSortingProperties.Add("UserCategory");
            ManagementUsersCollectionViewSource.LiveGroupingProperties.Add("UserCategory");
            ManagementUsersCollectionViewSource.IsLiveFilteringRequested = true;
            ManagementUsersCollectionViewSource.IsLiveGroupingRequested = true;
            ManagementUsersCollectionViewSource.IsLiveSortingRequested = true;
            ManagementUsersCollectionViewSource.Filter += ManagementUsersCollectionViewSourceOnFilter;
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Flips the secondary sort between name and last login, rebuilds the descriptions and
        /// refreshes the view so the new order shows at once.
        /// </summary>
        public async Task CmdToggleUserSortCommand()
        {
            IsByUsernameSorted = !IsByUsernameSorted;
            AdjustSorting();
            await ControlUtil.RefreshView(ManagementUsersCollectionViewSource);
        }

        /// <summary>
        /// Bans or unbans selected user
        /// </summary>
        /// <param name="obj"></param>
        public async Task CmdBanUserCommand(object obj)
        {
            // Requires a selected ManagementUser; with none, reading ModifiedUser throws before
            // any request is made.
            var mgtuser = ManagementUser.ModifiedUser;
            if (mgtuser != null)
            {
                using (HttpClient cl = LoginService.GetDefaultAuthClient())
                {
                    // The current banned state picks the request, so the same command unbans a
                    // banned user and bans any other; the refresh afterwards reloads bans so the
                    // state shown matches the server.
                    if (mgtuser.IsBanned)
                    {
                        var ubau = new UnbanAvalonUser { UserId = mgtuser.UserId };
                        await HttpUtil.Request<UnbanAvalonUserResponse>(cl, ubau);
                    }
                    else
                    {
                        var bau = new BanAvalonUser { UserId = mgtuser.UserId };
                        await HttpUtil.Request<BanAvalonUserResponse>(cl, bau);
                    }
                    await CmdRefreshCommand();
                }
            }
        }

        /// <summary>
        /// Adjust the sorting for the user list
        /// </summary>
        private void AdjustSorting()
        {
            // Both lists are cleared first so repeated toggles do not pile up descriptions.
            ManagementUsersCollectionViewSource.SortDescriptions.Clear();
            ManagementUsersCollectionViewSource.GroupDescriptions.Clear();
            // Both branches group and sort first by UserCategory ascending and differ only in the
            // second key: Name ascending, or LastLogin descending so the latest logins come first
            // within each category.
            if (IsByUsernameSorted)
            {
                ManagementUsersCollectionViewSource.SortDescriptions.Add(new SortDescription("UserCategory", ListSortDirection.Ascending));
                ManagementUsersCollectionViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                ManagementUsersCollectionViewSource.GroupDescriptions.Add(new PropertyGroupDescription("UserCategory"));
            }
            else
            {
                ManagementUsersCollectionViewSource.SortDescriptions.Add(new SortDescription("UserCategory", ListSortDirection.Ascending));
                ManagementUsersCollectionViewSource.SortDescriptions.Add(new SortDescription("LastLogin", ListSortDirection.Descending));
                ManagementUsersCollectionViewSource.GroupDescriptions.Add(new PropertyGroupDescription("UserCategory"));
            }
        }

        /// <summary>
        /// Delete a player's avalon account
        /// </summary>
        public async Task CmdDeleteUserCommand()
        {
            // Any failure, including no selected user, ends the command silently with nothing
            // logged.
            try
            {
                // The view model is passed as the dialog context, so the dialog opens on the view
                // bound to this instance.
                MessageDialogResult deleteUserPromptResult = await DialogCoordinator.ShowMessageAsync(this, "Delete User",
                    $"Are you sure you wish to delete User '{ManagementUser.ModifiedUser.Name}'?",
                    MessageDialogStyle.AffirmativeAndNegative);
                // Only an explicit Yes sends the delete; a No or a dismissed dialog leaves the
                // user untouched.
                if (deleteUserPromptResult == MessageDialogResult.Affirmative)
                {
                    using (HttpClient cl = LoginService.GetDefaultAuthClient())
                    {
                        var deleteUser = new DeleteAvalonUser { UserId = ManagementUser.ModifiedUser.UserId };
                        await HttpUtil.Request<DeleteAvalonUserResponse>(cl, deleteUser);
                        // Refreshing drops the deleted user from the list.
                        await CmdRefreshCommand();
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Determines if any of the haystacks match the needle
        /// </summary>
        /// <param name="needle"></param>
        /// <param name="casing"></param>
        /// <param name="haystacks"></param>
        /// <returns></returns>
        public bool HaystacksContain(string needle, StringComparison casing = StringComparison.InvariantCultureIgnoreCase, params string[] haystacks)
        {
            // Returns on the first haystack that contains the needle under the given comparison;
            // with no haystacks the result is false. Each haystack must be non-null, since
            // Contains is called on it. For example, needle "port" with haystacks "ServerPort" and
            // "x" matches on the first one when case is ignored.
            foreach (var haystack in haystacks)
            {
                if (haystack.Contains(needle, casing)) return true;
            }
            return false;
        }

        /// <summary>
        /// Toggle admin status for logged in user
        /// </summary>
        public async Task CmdToggleAdminCommand()
        {
            // The toggle request is sent only while the logged-in user is not flagged as admin;
            // when that flag is already set, nothing happens.
            if (!LoginService.MyUser.IsAdmin)
            {
                var tar = new ToggleAdmin();
                await HttpUtil.Request<ToggleAdminResponse>(LoginService.GetDefaultAuthClient(), tar);
            }
        }

        /// <summary>
        /// Clears the currently selected user's avatar
        /// </summary>
        public async Task CmdClearAvatarCommand()
        {
            if (ManagementUser != null)
            {
                // Only a user that has an image model gets its image blanked and marked dirty.
                if (ManagementUser?.ModifiedUser?.UserImageItemModel != null)
                {
                    ManagementUser.ModifiedUser.ProfileImage = string.Empty;
                    ManagementUser.IsDirty = true;
                }
                // Save runs either way, but CmdSaveCommand sends nothing unless IsDirty is set, so
                // a user without an image and without other edits causes no request.
                await CmdSaveCommand();
            }
        }

        /// <summary>
        /// Hands off to an OpenFileDialog to select an image, then sets the ImageBytes on the ManagementUser and saves it.
        /// </summary>
        public async Task CmdChooseAvatarCommand()
        {
            try
            {
                var mu = ManagementUser;
                if (mu != null)
                {
                    // The file dialog opens on the calling thread; only the image load and
                    // encoding below move to the thread pool.
                    OpenFileDialog ofd = new OpenFileDialog();
                    if (ofd.ShowDialog() == true && !string.IsNullOrWhiteSpace(ofd.FileName))
                    {
                        await Task.Run(async () =>
                        {
                            // Any image format that System.Drawing can read is accepted and
                            // re-encoded as PNG, so the server always receives PNG bytes; an
                            // unreadable file throws and ends up in the warning log.
                            var img = System.Drawing.Image.FromFile(ofd.FileName);
                            if (!img.Size.IsEmpty)
                            {
                                using (var ms = new MemoryStream())
                                {
                                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                    var imgBytes = ms.ToArray();
                                    // The bytes and the dirty flag are set just for this save:
                                    // CmdSaveCommand sends ImageBytes only while they are set, and
                                    // clearing them afterwards keeps a later save from uploading
                                    // the same image again.
                                    mu.ImageBytes = imgBytes;
                                    mu.IsDirty = true;
                                    await  CmdSaveCommand();
                                    mu.ImageBytes = null;
                                    mu.IsDirty = false;
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Warn(e.Message);
            }
        }

        /// <summary>
        /// Resets all permissions in current ManagementUser. Does not save.
        /// </summary>
        public async Task CmdResetDefaultCommand()
        {
            // Every permission is set to Unset in memory; nothing reaches the server until a save
            // runs.
            if (ManagementUser != null)
            {
                foreach (var permission in ManagementUser.UserPermissions)
                {
                    permission.Permission = EPermissionValue.Unset;
                }
            }
        }

        /// <summary>
        /// Builds the role users from the management role ids, each named @everyone.
        /// </summary>
        private void LoadRoleUser()
        {
            var roleUsers = new List<UserItemModel>();
            // Only the key of each role entry is used: it becomes the entry's UserId, and the
            // profile image path is built from it; every entry shares the display name
            // "@everyone".
            foreach (var (key, val) in ManagementUserItemModel.ManagementRoleIds)
            {
                var item = new UserItemModel { UserId = key, Name = "@everyone" };
                item.ProfileImage = $"http://images.example/avalon/img/{key:N}.png";
                roleUsers.Add(item);
            }
            RoleUsers = new ObservableCollection<UserItemModel>(roleUsers);
        }

        /// <summary>
        /// Handles user selection changes, 
        /// loading the selected user's details, accounts, permissions and, for roles, server settings.
        /// </summary>
        /// <returns></returns>
        private async Task HandleUserChanged()
        {
            // Dispatcher.Invoke runs the async lambda on the UI thread and returns its Task, which
            // is awaited so the whole load finishes before this method returns.
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                // The selection is captured once, so all steps below work on the same entry even
                // if ManagementUser changes during the awaits.
                var managementUser = ManagementUser;
                if (managementUser == null)
                {
                    return;
                }
                try
                {
                    // The entry's own loading flag is set for the whole load and cleared in
                    // finally, even when a request throws; exceptions here are swallowed.
                    managementUser.IsLoading = true;
                    var modifiedUser = managementUser.ModifiedUser;
                    if (modifiedUser != null)
                    {
                        // Permissions and, for individuals, account data load first; role entries
                        // then also load server properties and features.
                        await HandleSelectedUser(modifiedUser, managementUser);
                        if (managementUser.IsRoleUser)
                        {
                            await HandleSelectedRole(modifiedUser, managementUser);
                            // Server properties are bound to the view only after they have been
                            // loaded into the entry.
                            ServerPropertiesCollectionViewSource.Source = managementUser.ServerProperties;
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    managementUser.IsLoading = false;
                }
            });
        }

        /// <summary>
        /// Handles the selected user if it is a role user
        /// </summary>
        /// <param name="modifiedUser"></param>
        /// <param name="managementUser"></param>
        private async Task HandleSelectedRole(UserItemModel modifiedUser, ManagementUserItemModel managementUser)
        {
            HttpClient authClient = LoginService.GetDefaultAuthClient();
            if (managementUser.IsRoleUser)
            {
                try
                {
                    // The list is cleared only once a response has arrived: a request that throws
                    // keeps the previous items, while a null response leaves the list empty.
                    var getserverPropsResponse = await HttpUtil.Request<GetServerPropertiesResponse>(authClient, new GetServerProperties());
                    managementUser.ServerProperties.Clear();
                    if (getserverPropsResponse != null)
                    {
                        foreach (var p in getserverPropsResponse.ServerPropertyItems)
                        {
                            // Each item is converted twice with ServiceStack ConvertTo, into the
                            // editable model and into a separate original snapshot kept beside it.
                            var s = p.ConvertTo<ServerPropertyItemModel>();
                            s.OriginalServerPropertyItem = p.ConvertTo<OriginalServerPropertyItem>();
                            managementUser.ServerProperties.Add(s);
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Outside the try above, so a failing features request goes up to
                // HandleUserChanged, where it is swallowed.
                var serverFeaturesResponse = await HttpUtil.Request<GetServerFeaturesResponse>(authClient, new GetServerFeatures());
                if (serverFeaturesResponse != null)
                {
                    managementUser.LoadFeatures(serverFeaturesResponse);
                }
            }
        }

        /// <summary>
        /// Loads accounts and details if the selected user is an individual, then its permissions
        /// </summary>
        /// <param name="modifiedUser"></param>
        /// <param name="managementUser"></param>
        /// <returns></returns>
        private async Task HandleSelectedUser(UserItemModel modifiedUser, ManagementUserItemModel managementUser)
        {
            var userId = modifiedUser.UserId;
            HttpClient authClient = LoginService.GetDefaultAuthClient();
            // Role entries skip accounts and profile data and only load permissions at the end.
            if (!managementUser.IsRoleUser)
            {
                var listAccounts = await HttpUtil.Request<ListLinkedAccountsResponse>(authClient, new ListLinkedAccounts { UserId = userId });
                if (listAccounts != null && listAccounts.Success)
                {
                    // The linked accounts replace the entry's list, and the account flagged as
                    // default becomes selected; with no default account the selection becomes
                    // null.
                    var items = LoginAccountItemModel.GetLoginAccountItemModels(listAccounts);
                    managementUser.Accounts = new ObservableCollection<LoginAccountItemModel>(items);
                    SelectedClientAccount =
                        items.FirstOrDefault(o => o.IsDefault);
                }

                // Profile fields are copied onto the existing ModifiedUser item rather than
                // replacing it, so bindings to that item update in place.
                var getUserResponse =
                    await HttpUtil.Request<GetUserResponse>(authClient,
                        new GetUser { UserId = userId });
                if (getUserResponse != null && getUserResponse.Success)
                {
                    var user = getUserResponse.User;
                    if (user != null)
                    {
                        modifiedUser.Username = user.Username;
                        modifiedUser.Name = user.Name;
                        modifiedUser.ArenaNickname = user.ArenaNickname;
                        modifiedUser.Description = user.Description;
                        modifiedUser.ProfileImage = user.ProfileImage;
                        modifiedUser.FriendUsers = user.FriendUsers;
                        modifiedUser.IgnoredUsers = user.IgnoredUsers;
                        // Details are requested only after the user itself was found.
                        var userDetailsResponse =
                            await HttpUtil.Request<GetUserDetailsResponse>(authClient,
                                new GetUserDetails {UserId = userId });
                        if (userDetailsResponse != null && userDetailsResponse.Success)
                        {
                            modifiedUser.UserDetails = userDetailsResponse;
                        }
                    }
                }
            }

            var userPermissionResponse =
                await HttpUtil.Request<GetUserPermissionsResponse>(authClient,
                    new GetUserPermissions { UserId = userId });
            if (userPermissionResponse != null && userPermissionResponse.Success)
            {
                // Permissions are applied only if the item's UserId still equals the id captured
                // at the start of this method.
                if(modifiedUser.UserId == userId)
                    managementUser.LoadPermissions(userPermissionResponse);
            }
        }

        /// <summary>
        /// Calls refresh on the group service for management, refreshes the CollectionViewSource
        /// </summary>
        public async Task CmdRefreshCommand()
        {
            // Users are reloaded first, then bans, and only then is the view refreshed so sorting,
            // grouping and filtering run over the new data.
            await GroupService.RefreshUsers();
            await GroupService.RefreshBans();
            await ControlUtil.RefreshView(ManagementUsersCollectionViewSource);
        }

        /// <summary>
        /// Saves the currently modified user
        /// </summary>
        public async Task CmdSaveCommand()
        {
            var managementUser = ManagementUser;
            // Without a selected entry or without IsDirty set, nothing is sent.
            if (managementUser != null && managementUser.IsDirty)
            {
                try
                {
                    var modifiedUser = managementUser.ModifiedUser;
                    if (modifiedUser != null)
                    {
                        // All requests run on a thread-pool task and in this order: details,
                        // permissions, then for role entries server properties and features.
                        await Task.Run(async () =>
                        {
                            HttpClient authClient = LoginService.GetDefaultAuthClient();
                            var updateUserDetailsResponse =
                                await HttpUtil.Request<UpdateUserDetailsResponse>(authClient,
                                    new UpdateUserDetails
                                    {
                                        Name = modifiedUser.Name,
                                        UserId = modifiedUser.UserId,
                                        ArenaNickname = modifiedUser.ArenaNickname,
                                        ProfileImage = modifiedUser?.UserImageItemModel?.ProfileImage,
                                        ImageBytes = managementUser.ImageBytes,
                                        Description = modifiedUser.Description,
                                        IsManagement = true
                                    });
                            var userPermissionResponse = await
                                HttpUtil.Request<UpdateUserPermissionsResponse>(authClient,
                                    new UpdateUserPermissions
                                    {
                                        UserId = modifiedUser.UserId,
                                        AllowedPermissions = managementUser.UserPermissions
                                            .Where(o => o.IsAllow)
                                            .Sum(o => (int)o.PermissionType),
                                        DeniedPermissions = managementUser.UserPermissions
                                            .Where(o => o.IsDeny)
                                            .Sum(o => (int)o.PermissionType)
                                    });

                            if (managementUser.IsRoleUser)
                            {
                                // Only properties edited since loading are sent, and their dirty
                                // flags are cleared only when the server reports success, so
                                // failed edits stay marked for another try.
                                var modifiedList = managementUser?.ServerProperties?.Where(o => o.IsDirty)
                                    .ToList();
                                var updateServerPropertiesResponse =
                                    await HttpUtil.Request<UpdateServerPropertiesResponse>(authClient,
                                        new UpdateServerProperties
                                        {
                                            ServerPropertyItems = modifiedList
                                                ?.ConvertTo<List<RalvoZa.Controllers.Group.ServerPropertyItem>>()
                                                ?.ToList(),
                                            SaveDb = IsServerPropertySaveDb
                                        });
                                if (updateServerPropertiesResponse.Success)
                                {
                                    if (modifiedList != null)
                                    {
                                        foreach (var ele in modifiedList)
                                        {
                                            ele.IsDirty = false;
                                        }
                                    }
                                }

                                // Enabled features are summed into one flag value in the same way
                                // as permissions.
                                await HttpUtil.Request<UpdateServerFeaturesResponse>(authClient,
                                    new UpdateServerFeatures
                                    {
                                        Features = (EAvalonFeature)managementUser.Features.Where(o => o.IsEnabled)
                                            .Sum(o => (int)o.Feature)
                                    });
                                modifiedList = null;
                            }

                            // Only a successful upload of new image bytes triggers a reload of the
                            // user list and a reselection of the entry.
                            if (updateUserDetailsResponse != null && updateUserDetailsResponse.Success && managementUser.ImageBytes != null && managementUser.ImageBytes.Length > 0)
                            {
                                await CmdRefreshCommand();
                                try
                                {
                                    Application.Current.Dispatcher.InvokeAsync(() =>
                                    {
                                        // The entry with the same UserId is found in the refreshed
                                        // view and assigned to ManagementUser on the UI thread; a
                                        // new instance passes the setter's equality check and
                                        // starts a fresh HandleUserChanged load.
                                        var u = ManagementUsersCollectionViewSource.View.OfType<UserItemModel>().ToList()
                                            .FirstOrDefault(o => o.UserId == managementUser.ModifiedUser.UserId);
                                        ManagementUser = (ManagementUserItemModel)u;
                                    });
                                }
                                catch (Exception e)
                                {
                                    _log?.Warn(e.Message);
                                }
                            }
                        });
                    }
                    // Cleared once the task completes, whether or not the server reported success;
                    // an exception skips this line, so the entry stays dirty and only a warning is
                    // logged.
                    managementUser.IsDirty = false;
                }
                catch (Exception e)
                {
                    _log?.Warn(e.Message);
                }
            }
        }

        public async Task CmdDiscardCommand()
        {
            // Only the dirty flag is cleared, so a following save sends nothing.
            if (ManagementUser != null && ManagementUser.IsDirty)
            {
                ManagementUser.IsDirty = false;
            }
        }
        #region INPC

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the name of the property that called, so setters can call
            // this without arguments.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values, by the default comparer for T, return false without raising
            // PropertyChanged.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void ServerPropertiesCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
        {
            // With blank filter text the item keeps its default Accepted value of true, so all
            // properties show.
            if (string.IsNullOrWhiteSpace(ServerPropertyFilterText))
            {
                return;
            }
            var ele = e.Item as ServerPropertyItemModel;
            if (ele != null)
            {
                // An item passes when the text appears in any of its value, key, description,
                // default or category, ignoring case; items of other types stay accepted.
                e.Accepted = HaystacksContain(ServerPropertyFilterText, StringComparison.InvariantCultureIgnoreCase, ele.Value, ele.Key, ele.Description, ele.Default, ele.Category);
            }
        }
        
        private void ManagementUsersCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
        {
            // A blank filter leaves every user accepted; otherwise a user passes when the text is
            // in its name or in its UserId as a string, ignoring case, so "ab" matches a user
            // named "Abby".
            if (!string.IsNullOrWhiteSpace(UserFilterText))
            {
                var ele = e.Item as UserItemModel;
                if (ele != null)
                {
                    e.Accepted = ele.Name.ToLower().Contains(UserFilterText.ToLower()) || ele.UserId.ToString().ToLowerInvariant().Contains(UserFilterText.ToLowerInvariant());
                }
            }
        }

        #endregion
    }
}

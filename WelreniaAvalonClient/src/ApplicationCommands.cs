/*
 * Gathers the client's UI commands as lazily built Prism DelegateCommands, each forwarding to an
 * async Cmd method that flips runtime settings, switches the main window's menu item or home tab,
 * or sends authenticated HTTP requests built from LoginService and sent through HttpUtil. Every
 * dialog goes through the static OpenDialog. It queues the item in PendingDialogMessageItemModels,
 * lets one caller at a time through a single-slot semaphore, and shows a shared ModalDialogView
 * over the airspace window. Once that view closes, it runs each listed message's affirm, decline
 * or cancel action according to its DialogResult. ShowDialog and HideDialog raise or lower the
 * same overlay without adding messages. Instance and most collaborators come from
 * App.UnityContainer, so the container must be populated before any command runs.
 */
using RalvoZa.Controllers.Group;
using RalvoZa.Controllers.Lobby;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.Util;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Game;
using Welrenia.Avalon.Client.View.Group;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.View.Login;
using Welrenia.Avalon.Client.View.Logs;
using Welrenia.Avalon.Client.View.Settings;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using Prism.Commands;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Unity;
using Application = System.Windows.Application;
using Console = System.Console;

namespace Welrenia.Avalon.Client
{
    public class ApplicationCommands : IApplicationCommands, INotifyPropertyChanged
    {
        /// <summary>
        /// Default settings object passed to every ShowMetroDialogAsync call made by OpenDialog.
        /// </summary>
        private static readonly MetroDialogSettings MetroDialogSettings = new MetroDialogSettings();
        /// <summary>
        /// Initial count of one: only one OpenDialog call at a time can pass from dequeuing its
        /// item, through showing the dialog, to running the result actions; later callers wait in
        /// WaitAsync until the finally block releases.
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// log4net logger named after this class through reflection on the current method's
        /// declaring type.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set by OpenDialog to the view it has just added a message to.
        /// </summary>
        public static ModalDialogView CurrentModalDialogView { get; set; }
        /// <summary>
        /// OpenDialog adds each item here before waiting for its turn. If the item is gone from the
        /// collection when the semaphore is acquired, the call returns without showing it, so
        /// removing an entry cancels that dialog.
        /// </summary>
        public static ObservableCollection<DialogMessageItemModel> PendingDialogMessageItemModels { get; set; } = new ObservableCollection<DialogMessageItemModel>();

        /// <summary>
        /// Resolved through App.UnityContainer on every read rather than cached in a field.
        /// </summary>
        public static ApplicationCommands Instance => App.UnityContainer.Resolve<ApplicationCommands>();

        private DelegateCommand abandonCommand;

        /// <summary>
        /// Every command property follows this pattern: the first read builds the DelegateCommand
        /// and stores it in the backing field, and later reads return it. The async lambda is
        /// handed over as a plain Action, so Execute returns at the first await and does not wait
        /// for the Cmd task.
        /// </summary>
        public DelegateCommand AbandonCommand => abandonCommand ?? (abandonCommand = new DelegateCommand(async delegate { await CmdAbandonCommand(); }));

        private DelegateCommand activateGameCommand;

        public DelegateCommand ActivateGameCommand => activateGameCommand ?? (activateGameCommand = new DelegateCommand(async delegate { await CmdActivateGameCommand(); }));

        private DelegateCommand activateLobbyCommand;

        public DelegateCommand ActivateLobbyCommand => activateLobbyCommand ?? (activateLobbyCommand = new DelegateCommand(async delegate { await CmdActivateLobbyCommand(); }));

        private DelegateCommand createLobbyCommand;

        public DelegateCommand CreateLobbyCommand => createLobbyCommand ?? (createLobbyCommand = new DelegateCommand(async delegate { await CmdCreateLobbyCommand(); }));

        private DelegateCommand exitApplication;

        public DelegateCommand ExitApplication => exitApplication ?? (exitApplication = new DelegateCommand(async delegate { await CmdExitApplication(); }));

        private DelegateCommand exitGame;

        public DelegateCommand ExitGame => exitGame ?? (exitGame = new DelegateCommand(async delegate { await CmdExitGame(); }));

        private DelegateCommand focusApplication;

        public DelegateCommand FocusApplication => focusApplication ?? (focusApplication = new DelegateCommand(async delegate { await CmdFocusApplication(); }));

        public GameService GameService { get; set; }

        private bool isTestViewVisible;

        public bool IsTestViewVisible
        {
            get => isTestViewVisible;
            // Raises PropertyChanged only when the value actually changes; assigning the same
            // value does nothing.
            set { if (value == isTestViewVisible) return; isTestViewVisible = value; OnPropertyChanged(nameof(IsTestViewVisible)); }
        }

        private DelegateCommand jumpObserverBrowseCommand;

        public DelegateCommand JumpObserverBrowseCommand => jumpObserverBrowseCommand ?? (jumpObserverBrowseCommand = new DelegateCommand(async delegate { await CmdJumpObserverBrowseCommand(); }));

        private DelegateCommand jumpProfileBrowseCommand;

        public DelegateCommand JumpProfileBrowseCommand => jumpProfileBrowseCommand ?? (jumpProfileBrowseCommand = new DelegateCommand(async delegate { await CmdJumpProfileBrowseCommand(); }));

        private DelegateCommand jumpToBrowseLobbiesCommand;

        public DelegateCommand JumpToBrowseLobbiesCommand => jumpToBrowseLobbiesCommand ?? (jumpToBrowseLobbiesCommand = new DelegateCommand(async delegate { await CmdJumpToBrowseLobbiesCommand(); }));

        private DelegateCommand launchGameCommand;

        /// <summary>
        /// CanExecute is true only while GameService is set and reports IsGameExecutableFound.
        /// ObservesProperty makes Prism raise CanExecuteChanged whenever GameService signals that
        /// property changed, so bound buttons enable and disable themselves.
        /// </summary>
        public DelegateCommand LaunchGameCommand => launchGameCommand ?? (launchGameCommand = new DelegateCommand(async delegate { await CmdLaunchGameCommand(); }, () => GameService != null && GameService.IsGameExecutableFound).ObservesProperty(() => GameService.IsGameExecutableFound));

        private DelegateCommand openAccountManagementCommand;

        public DelegateCommand OpenAccountManagementCommand => openAccountManagementCommand ?? (openAccountManagementCommand = new DelegateCommand(async delegate { await CmdOpenAccountManagementCommand(); }));

        private DelegateCommand openAcknowledgementsCommand;

        public DelegateCommand OpenAcknowledgementsCommand => openAcknowledgementsCommand ?? (openAcknowledgementsCommand = new DelegateCommand(async delegate { await CmdOpenAcknowledgementsCommand(); }));

        private DelegateCommand openLogsCommand;

        public DelegateCommand OpenLogsCommand => openLogsCommand ?? (openLogsCommand = new DelegateCommand(async delegate { await CmdOpenLogsCommand(); }));

        private DelegateCommand openSettingsCommand;

        public DelegateCommand OpenSettingsCommand => openSettingsCommand ?? (openSettingsCommand = new DelegateCommand(async delegate { await CmdOpenSettingsCommand(); }));

        private DelegateCommand reconnectArenaCommand;

        public DelegateCommand ReconnectArenaCommand => reconnectArenaCommand ?? (reconnectArenaCommand = new DelegateCommand(async delegate { await CmdReconnectArenaCommand(); }));

        /// <summary>
        /// Taken once from the ConfigManager passed to the constructor; the property is get-only.
        /// </summary>
        public RuntimeSettings RuntimeSettings { get; }

        private DelegateCommand<object> selectTextBoxFocusCommand;

        /// <summary>
        /// The command parameter reaches CmdSelectTextBoxFocusCommand untyped and is checked there
        /// for a TextBox.
        /// </summary>
        public DelegateCommand<object> SelectTextBoxFocusCommand => selectTextBoxFocusCommand ?? (selectTextBoxFocusCommand = new DelegateCommand<object>(async delegate (object o) { await CmdSelectTextBoxFocusCommand(o); }));

        private DelegateCommand setDraftViewCommand;

        public DelegateCommand SetDraftViewCommand => setDraftViewCommand ?? (setDraftViewCommand = new DelegateCommand(async delegate { await CmdSetDraftViewCommand(); }));

        private DelegateCommand testAppCommand;

        public DelegateCommand TestAppCommand => testAppCommand ?? (testAppCommand = new DelegateCommand(async delegate { await CmdTestAppCommand(); }));

        /// <summary>
        /// Incremented by CmdTestAppCommand on each run.
        /// </summary>
        public int TestIndex { get; set; }

        private DelegateCommand toggleAdminCommand;

        public DelegateCommand ToggleAdminCommand => toggleAdminCommand ?? (toggleAdminCommand = new DelegateCommand(async delegate { await CmdToggleAdminCommand(); }));

        private DelegateCommand toggleGameOverlayCommand;

        public DelegateCommand ToggleGameOverlayCommand => toggleGameOverlayCommand ?? (toggleGameOverlayCommand = new DelegateCommand(async delegate { await CmdToggleGameOverlayCommand(); }));

        private DelegateCommand toggleTestCommand;

        public DelegateCommand ToggleTestCommand => toggleTestCommand ?? (toggleTestCommand = new DelegateCommand(async delegate { await CmdToggleTestCommand(); }));

        /// <summary>
        /// Both dependencies are supplied by the Unity container when this class is resolved.
        /// </summary>
        public ApplicationCommands(GameService gameService, ConfigManager configManager)
        {
            GameService = gameService;
            RuntimeSettings = configManager.RuntimeSettings;
        }

        private CompositeCommand saveSettingsCommand;

        /// <summary>
        /// Starts empty; child commands are registered with it from outside. Prism's
        /// CompositeCommand executes every registered child and can execute only when all of them
        /// can.
        /// </summary>
        public CompositeCommand SaveSettingsCommand => saveSettingsCommand ?? (saveSettingsCommand = new CompositeCommand());

        private CompositeCommand cancelSettingsCommand;

        public CompositeCommand CancelSettingsCommand => cancelSettingsCommand ?? (cancelSettingsCommand = new CompositeCommand());

        public async Task CmdToggleGameOverlayCommand()
        {
            // Inverts the observer overlay flag on the settings object captured in the
            // constructor.
            RuntimeSettings.RuntimeOverlaySettings.IsObserverViewVisible = !RuntimeSettings.RuntimeOverlaySettings.IsObserverViewVisible;
        }

        public async Task CmdToggleTestCommand()
        {
            // Reads and writes through ConfigManager.Instance rather than the RuntimeSettings
            // property.
            ConfigManager.Instance.RuntimeSettings.IsTestMode = !ConfigManager.Instance.RuntimeSettings.IsTestMode;
        }

        public async Task CmdSelectTextBoxFocusCommand(object obj)
        {
            try
            {
                // Without a parameter, and only while the home view is active, the friend search
                // box is used instead. A null anywhere in that chain leaves obj null, and the
                // method does nothing.
                if (obj == null && MainControlViewModel.CurrentMainControlViewModel != null && MainControlViewModel.CurrentMainControlViewModel.IsHomeView) obj = HomeViewModel.CurrentHomeViewModel?.View?.HomeUserListView?.FriendSearchTextBox;
                if (obj is System.Windows.Controls.TextBox textBox)
                {
                    // Focus sets WPF logical focus and Keyboard.Focus sets keyboard focus.
                    // SelectAll in between selects the existing text so the next keystroke
                    // replaces it.
                    textBox.Focus();
                    textBox.SelectAll();
                    System.Windows.Input.Keyboard.Focus(textBox);
                }
            }
            catch (Exception)
            {

            }
        }

        public async Task CmdJumpObserverBrowseCommand()
        {
            GameService.IsPlayButtonExpanded = false;
            // The three jump commands collapse the play button and then select a home tab; they
            // differ only in the index set here (3, 2 and 4). HomeViewModel.CurrentHomeViewModel
            // has to exist, since it is dereferenced without a null check.
            HomeViewModel.CurrentHomeViewModel.SelectedHomeViewIndex = 3;
        }

        public async Task CmdJumpProfileBrowseCommand()
        {
            GameService.IsPlayButtonExpanded = false;
            HomeViewModel.CurrentHomeViewModel.SelectedHomeViewIndex = 2;
        }

        public async Task CmdJumpToBrowseLobbiesCommand()
        {
            GameService.IsPlayButtonExpanded = false;
            HomeViewModel.CurrentHomeViewModel.SelectedHomeViewIndex = 4;
        }

        public async Task CmdCreateLobbyCommand()
        {
            // The CreateLobby request carries no fields and goes out on the default authenticated
            // client, which is disposed when the method ends.
            LoginService loginService = LoginService.Instance;
            using HttpClient cl = loginService.GetDefaultAuthClient();
            RalvoZa.Controllers.Lobby.Lobby.CreateLobbyResponse reply = await HttpUtil.Request<RalvoZa.Controllers.Lobby.Lobby.CreateLobbyResponse>(cl, new RalvoZa.Controllers.Lobby.Lobby.CreateLobby { });

            // A null reply or Success false leaves every client-side state as it was.
            if (reply != null && reply.Success)
            {
                // ServiceStack's ConvertTo copies the matching properties of the returned lobby
                // into a new LobbyItemModel, which then becomes the user's current lobby.
                LobbyItemModel lobbyItemModel = reply.Lobby.ConvertTo<LobbyItemModel>();
                loginService.MyUser.CurrentLobby = lobbyItemModel;
                // UpdateValues runs only after the model has been assigned to MyUser, and the home
                // view is told the lobby was joined before its lobby panel opens.
                loginService.MyUser.CurrentLobby.UpdateValues();
                HomeViewModel.CurrentHomeViewModel.OnLobbyJoined();
                HomeViewModel.CurrentHomeViewModel.IsLobbyViewOpen = true;
                GameService.IsPlayButtonExpanded = false;
                // When the game view has focus, the main menu is moved to the home item so the
                // newly opened lobby panel is visible.
                if (GameService.IsGameViewFocused)
                {
                    MainControlViewModel mainControlViewModel = MainControlViewModel.CurrentMainControlViewModel;
                    if (mainControlViewModel?.View != null)
                    {
                        mainControlViewModel.SelectedMenuItem = mainControlViewModel.View.HomeHamburgerItem;
                    }
                }
            }
        }

        public async Task CmdOpenSettingsCommand()
        {
            // Does nothing when the main control or its view has not been created yet.
            MainControlViewModel mainControlViewModel = MainControlViewModel.CurrentMainControlViewModel;
            if (mainControlViewModel?.View != null)
            {
                mainControlViewModel.SelectedMenuItem = mainControlViewModel.View.SettingsHamburgerItem;
            }
        }

        public async Task CmdOpenAccountManagementCommand()
        {
            try
            {
                MainControlViewModel mainControlViewModel = MainControlViewModel.CurrentMainControlViewModel;
                // Closes the login settings before switching the menu to Settings. Any failure
                // along the way, including a missing main control, is logged as a warning.
                GameService.GameLoginSettings.IsLoginSettingsOpen = false;
                mainControlViewModel.SelectedMenuItem = mainControlViewModel.View.SettingsHamburgerItem;
                object obj = mainControlViewModel.View.SettingsHamburgerItem.Tag;
                // The settings page is reached through the menu item's Tag. If that is not a
                // SettingsView, only the menu switch happens.
                if (obj is SettingsView settingsView)
                {
                    settingsView.Model.SettingsSelectedIndex = 0;
                    // The link-account dropdown opens one second after tab 0 is selected, not in
                    // the same step.
                    await Task.Delay(1000);
                    settingsView.Model.IsLinkAccountDropDownOpen = true;
                }
            }
            catch (Exception e)
            {
                Log?.Warn(e);
            }
        }

        public async Task CmdLaunchGameCommand()
        {
            try
            {
                // The three steps run in one delegate in this order: close login settings,
                // collapse the play button, then StartGame. Exceptions thrown out of the delegate
                // are swallowed.
                ThreadUtil.InvokeIfNecessary(delegate
                {
                    GameService.GameLoginSettings.IsLoginSettingsOpen = false;
                    GameService.IsPlayButtonExpanded = false;
                    GameService.StartGame();
                });
            }
            catch (Exception)
            {
            }
        }

        public async Task CmdActivateGameCommand()
        {
            try
            {
                // The GameViewModel is resolved from the container on each call. A failed
                // resolution or activation is swallowed.
                App.UnityContainer.Resolve<GameViewModel>().ActivateGame();
            }
            catch (Exception)
            {
            }
        }

        public async Task CmdSetDraftViewCommand()
        {
            ThreadUtil.InvokeIfNecessary(delegate
            {
                try
                {
                    // Unlike CmdOpenSettingsCommand, this resolves MainControlViewModel from the
                    // container rather than using CurrentMainControlViewModel. Any failure inside
                    // the delegate is swallowed.
                    MainControlViewModel mainControlViewModel = App.UnityContainer.Resolve<MainControlViewModel>();
                    mainControlViewModel.SelectedMenuItem = mainControlViewModel.View.DraftHamburgerItem;
                }
                catch (Exception)
                {
                }
            });
        }

        public async Task CmdActivateLobbyCommand()
        {

            // Awaits the switch to the home view first, so the lobby panel is opened on a home
            // view that is already shown.
            await MainControlViewModel.CurrentMainControlViewModel.CmdSetHomeViewCommand(true);
            ThreadUtil.InvokeIfNecessary(delegate
            {
                HomeViewModel homeViewModel = App.UnityContainer.Resolve<HomeViewModel>();
                if (homeViewModel != null)
                {
                    homeViewModel.IsLobbyViewOpen = true;
                }
            });
        }

        public async Task CmdToggleAdminCommand()
        {
            try
            {
                using HttpClient cl = LoginService.Instance.GetDefaultAuthClient();
                // The reply is not inspected; only failures are logged, by message.
                ToggleAdminResponse reply = await HttpUtil.Request<ToggleAdminResponse>(cl, new ToggleAdmin());
            }
            catch (Exception ex)
            {
                Log?.Warn(ex.Message);
            }
        }

        public async Task CmdReconnectArenaCommand()
        {
            // A user with no ArenaId skips everything. If the arena's character comes back and
            // SelectAvalonCharacter accepts it, the game is launched through the main window
            // action. If that selection returns false, nothing further happens.
            Guid guid = LoginService.Instance.MyUser.ArenaId ?? Guid.Empty;
            if (guid != Guid.Empty)
            {
                using (HttpClient cl = LoginService.Instance.GetDefaultAuthClient())
                {
                    GetArenaCharacterDetailsResponse reply = await HttpUtil.Request<GetArenaCharacterDetailsResponse>(cl, new GetArenaCharacterDetails
                    {
                        ArenaId = guid
                    });
                    if (reply != null && reply.Character != null)
                    {
                        if (GroupService.Instance.SelectAvalonCharacter(reply.Character))
                        {
                            MainControlViewModel.CurrentMainControlViewModel.MainWindowAction.Execute(EGameActionCommand.LaunchGame);
                        }
                    }
                    else
                    {
                        // A null reply or a reply without a character refreshes the group's users
                        // and then launches directly through CmdLaunchGameCommand.
                        await GroupService.Instance.RefreshUsers();
                        await CmdLaunchGameCommand();
                    }
                }
            }
        }

        public async Task CmdOpenLogsCommand()
        {
            LogWindow logWindow = App.UnityContainer.Resolve<LogWindow>();
            System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
            // Shown before being sized, and left at its default size when there is no primary
            // screen.
            logWindow.Show();
            if (primaryScreen != null)
            {
                // Takes the right half of the working area minus a fixed margin. With a working
                // area of 1920×1040 at X 0, windowWidth is 960, so the window is 616 wide and 1040
                // high, with Left at 1304 and its right edge at 1920.
                int windowWidth = primaryScreen.WorkingArea.Width / 2;
                int sideMargin = 344;
                logWindow.Width = (double)windowWidth - sideMargin;
                logWindow.Height = primaryScreen.WorkingArea.Height;
                logWindow.Left = primaryScreen.WorkingArea.X + windowWidth + sideMargin;
                logWindow.Top = primaryScreen.WorkingArea.Top;
            }
        }

        public async Task CmdAbandonCommand()
        {
            UserItemModel user = LoginService.Instance.MyUser;
            // A user with no DraftId gets no dialog. The id is captured here, so the request later
            // abandons the draft the user had when the command ran.
            Guid myUserDraftId = user.DraftId ?? Guid.Empty;

            if (myUserDraftId != Guid.Empty)
            {
                #region Modal
                // IsBypassArenaDialog lets this confirmation show even while the user is in an
                // arena.
                await OpenDialog(new DialogMessageItemModel()
                {
                    FontSize = 22,
                    Header = "Abandon Game",
                    Icon = new PackIconOcticons() { Kind = PackIconOcticonsKind.Flame },
                    Message = "Are you sure you wish to Abandon the Game?\nLeaving a Game in progress can affect other players and your account status.",
                    IsBypassArenaDialog = true,

                    AffirmAction = new Action(async () =>
                    {
                        // The AbandonDraft request is sent only from the affirm action, which
                        // OpenDialog runs after the dialog closes with an affirmative result. The
                        // reply is not inspected.
                        using (HttpClient cl = LoginService.Instance.GetDefaultAuthClient())
                        {
                            AbandonDraftResponse reply = await HttpUtil.Request<AbandonDraftResponse>(cl, new AbandonDraft { DraftId = myUserDraftId });
                        }
                    })
                });
                #endregion Modal
            }
        }

        public async Task CmdOpenAcknowledgementsCommand()
        {

        }

        public async Task CmdTestAppCommand()
        {
            // The dispatcher operation is not awaited, so the command returns at once. Each run
            // increments TestIndex and queues a sample invite dialog whose custom content is a
            // blue Grid.
            Application.Current.Dispatcher.InvokeAsync(async delegate
            {
                try
                {
                    TestIndex++;
                    await OpenDialog(new DialogMessageItemModel()
                    {
                        Header = "Party Invite",
                        Icon = new PackIconBootstrapIcons() { Kind = PackIconBootstrapIconsKind.PersonFill },
                        Message = $"SamplePlayer has invited you to his party.",
                        DialogResult = null,
                        CustomContent = new System.Windows.Controls.Grid()
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                            VerticalAlignment = System.Windows.VerticalAlignment.Center,
                            Background = System.Windows.Media.Brushes.Blue
                        }
                    });
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// With preventDuplicate false, every item is queued. With it true and a message already
        /// carrying the same DuplicationKey, the new item either replaces the old one in place
        /// (IsReplacingDuplicate) or is dropped without being shown.
        /// </summary>
        public static async Task OpenDialog(DialogMessageItemModel item, bool preventDuplicate = false)
        {
            // Dispatcher.Invoke with an async delegate returns that delegate's Task, and awaiting
            // it makes the caller wait for the whole lifecycle: queueing, display, closing and the
            // result actions. The awaits inside resume on the UI thread.
            await Application.Current.Dispatcher.Invoke(async delegate
            {
                try
                {
                    // Prefers the view held by the ModalDialogViewModel and falls back to
                    // resolving a ModalDialogView directly.
                    ModalDialogView modalDialogView = App.UnityContainer.Resolve<ModalDialogViewModel>()?.View ?? App.UnityContainer.Resolve<ModalDialogView>();
                    if (modalDialogView != null)
                    {
                        // The main window's view model is reached through the LoginWindow's model.
                        MainWindowViewModel mainWindow = App.UnityContainer.Resolve<LoginWindow>().Model.MainWindow.Model;
                        try
                        {
                            if (item != null)
                            {
                                // Keys are compared case-insensitively, and string.Equals treats
                                // two null keys as equal, so items without a key count as
                                // duplicates of each other.
                                DialogMessageItemModel old = modalDialogView.Model.DialogMessages.FirstOrDefault(o => string.Equals(o.DuplicationKey, item.DuplicationKey, StringComparison.InvariantCultureIgnoreCase));
                                if (preventDuplicate && old != null)
                                {
                                    if (item.IsReplacingDuplicate)
                                    {
                                        // The replacement keeps the old item's position in the
                                        // list. It is selected and reshown only if the old item
                                        // was the selected one.
                                        bool selected = modalDialogView.Model.SelectedDialog == old;
                                        int index = modalDialogView.Model.DialogMessages.IndexOf(old);
                                        old.IsMinimized = false;
                                        if (old.DialogResult == null)
                                        {
                                            // An old item that was never answered is marked
                                            // Canceled before it is removed.
                                            old.DialogResult = MessageDialogResult.Canceled;
                                        }
                                        modalDialogView.Model.DialogMessages.Remove(old);
                                        modalDialogView.Model.DialogMessages.Insert(index, item);
                                        if (selected)
                                        {
                                            modalDialogView.Model.SelectedDialog = item;
                                            item.UpdateContent();
                                            await ShowDialog();
                                        }
                                    }
                                }
                                else
                                {
                                    // Waits on the UI thread without blocking it, polling every
                                    // 500 ms: first while the selected dialog is minimized, then
                                    // while the selected dialog already holds a result.
                                    PendingDialogMessageItemModels.Add(item);
                                    while (modalDialogView?.Model?.SelectedDialog?.IsMinimized == true)
                                    {
                                        await Task.Delay(500);
                                    }
                                    while (modalDialogView?.Model?.SelectedDialog?.DialogResult != null)
                                    {
                                        await Task.Delay(500);
                                    }
                                    try
                                    {
                                        // The membership check is done after the semaphore is
                                        // acquired, so a removal made while this call was waiting
                                        // still cancels the item.
                                        await SemaphoreSlim.WaitAsync();
                                        if (PendingDialogMessageItemModels.Contains(item))
                                        {
                                            PendingDialogMessageItemModels.Remove(item);
                                        }
                                        else
                                        {
                                            return;
                                        }

                                        // Example: an item whose Expires is 10 seconds in the past
                                        // when its turn comes is dropped. The finally block still
                                        // releases the semaphore.
                                        if (item.Expires != null && DateTimeOffset.UtcNow > item.Expires)
                                        {
                                            return;
                                        }
                                        // This flag is cleared again in the post-close loop for
                                        // every notification alert in the list.
                                        if (item.IsNotificationAlert)
                                        {
                                            LoginService.Instance.GameService.IsShowingNotification = true;
                                        }

                                        if (item.CustomContent is ISupportDialog supportDialog)
                                        {
                                            supportDialog.ModalDialogView = modalDialogView;
                                        }
                                        // The dialog view is wired to the item, and to its custom
                                        // content when that supports ISupportDialog, before the
                                        // item is added and selected.
                                        item.MetroDialog = modalDialogView;
                                        modalDialogView?.Model?.DialogMessages?.Add(item);
                                        item.IsSelected = true;
                                        CurrentModalDialogView = modalDialogView;
                                        // Inside an arena, notices without IsBypassArenaDialog are
                                        // not raised as an overlay. They are selected,
                                        // HasPendingDialogs is set, and this call waits until
                                        // the user is out of the arena before showing them.
                                        if (LoginService.Instance.MyUser.InArena == true && !item.IsBypassArenaDialog)
                                        {
                                            LoginService.Instance.HasPendingDialogs = true;

                                            modalDialogView.Model.SelectedDialog = item;
                                            try
                                            {
                                                await Task.Run(async () =>
                                                {
                                                    // Runs on a thread-pool thread and checks once per
                                                    // second. It keeps waiting while the notice is
                                                    // deferred (GroupService clears HasPendingDialogs
                                                    // once the user is out of the arena) and the view,
                                                    // the selection or its DialogResult is null, and
                                                    // then brings the main window forward to show it.
                                                    while (LoginService.Instance.HasPendingDialogs && (modalDialogView == null || modalDialogView.Model.SelectedDialog == null || modalDialogView.Model.SelectedDialog.DialogResult == null))
                                                    {
                                                        await Task.Delay(1000);
                                                    }
                                                    if (mainWindow.View != null)
                                                    {
                                                        CommonWindowUtil.GlobalActivate(mainWindow.View);
                                                    }
                                                });
                                            }
                                            catch (Exception e)
                                            {
                                                Log?.Info("Dialog Error", e);
                                            }
                                        }
                                        else
                                        {
                                            // Outside the arena, or for items that bypass it, a
                                            // global alert first brings the main window forward,
                                            // then the item is selected and the overlay is shown.
                                            if (item.IsGlobalAlert && mainWindow.View != null)
                                            {
                                                CommonWindowUtil.GlobalActivate(mainWindow.View);
                                            }
                                            if (modalDialogView.Model != null)
                                            {
                                                modalDialogView.Model.SelectedDialog = item;
                                            }
                                            await ShowDialog();
                                        }
                                        try
                                        {
                                            // Loops only while the airspace window exists and
                                            // reports not loaded. A null anywhere in the chain
                                            // makes the comparison false and ends the wait.
                                            while (mainWindow?.View?.MainControl?.AirspaceView?.AirspaceWindow?.IsLoaded == false)
                                            {
                                                await Task.Delay(1000);
                                            }
                                            if (mainWindow?.View?.MainControl?.AirspaceView?.AirspaceWindow?.IsLoaded == false)
                                            {
                                                return;
                                            }
                                            // If a dialog is already open on the airspace window,
                                            // no new metro dialog is shown, and the call goes
                                            // straight to resolving the listed messages.
                                            if (mainWindow.View.MainControl.AirspaceView.AirspaceWindow.IsAnyDialogOpen)
                                            {
                                                Log.Info("Dialog Already Open");
                                            }
                                            else
                                            {
                                                // Shows the shared view and waits for it to unload.
                                                // While the selected message is still minimized, it
                                                // keeps waiting for further closes, so minimizing
                                                // does not count as finishing.
                                                await DialogManager.ShowMetroDialogAsync(mainWindow.View.MainControl.AirspaceView.AirspaceWindow, modalDialogView, MetroDialogSettings);
                                                await modalDialogView.WaitUntilUnloadedAsync();
                                                while (modalDialogView?.Model?.SelectedDialog?.IsMinimized == true)
                                                {
                                                    await modalDialogView.WaitForCloseAsync();
                                                }
                                            }

                                            // Walks every message in the shared list, not just
                                            // this call's item, and runs the action that matches
                                            // its DialogResult. A null result runs none of them.
                                            foreach (DialogMessageItemModel dialogMessageItemModel in modalDialogView.Model.DialogMessages)
                                            {
                                                if (dialogMessageItemModel.DialogResult == MessageDialogResult.Affirmative)
                                                {
                                                    dialogMessageItemModel?.AffirmAction?.Invoke();
                                                }
                                                else if (dialogMessageItemModel.DialogResult == MessageDialogResult.Negative)
                                                {
                                                    dialogMessageItemModel?.DeclineAction?.Invoke();
                                                }
                                                else if (dialogMessageItemModel.DialogResult == MessageDialogResult.Canceled)
                                                {
                                                    dialogMessageItemModel?.CancelAction?.Invoke();
                                                }
                                                if (dialogMessageItemModel.IsNotificationAlert)
                                                {
                                                    LoginService.Instance.GameService.IsShowingNotification = false;
                                                }
                                            }
                                            // Resets the minimized flag and hit testing, then
                                            // empties the shared list so its actions are not run
                                            // again by the next call.
                                            mainWindow.IsDialogMinimized = false;
                                            modalDialogView.IsHitTestVisible = true;
                                            modalDialogView.Model.DialogMessages.Clear();
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Info("Dialog Error", e);
                                        }
                                    }
                                    finally
                                    {
                                        // Released in finally, so the early returns for a removed,
                                        // expired or unloaded dialog still free the slot for the
                                        // next caller.
                                        SemaphoreSlim.Release();
                                    }

                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors from any step after the view was found are logged at Info
                            // level.
                            Log.Info("Dialog Error", e);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Info("Dialog Error", e);
                }
            });
        }

        public async Task CmdExitGame()
        {
            // Closing the equipment editor comes first. If the user cancels that, the exit dialog
            // is never shown.
            if (await App.UnityContainer.Resolve<EditEquipmentViewModel>().CmdCloseEditCommand() == MessageDialogResult.Canceled)
            {
                return;
            }
            #region Modal
            // DuplicationKey and IsReplacingDuplicate only take effect when OpenDialog is called
            // with preventDuplicate set to true.
            await OpenDialog(new DialogMessageItemModel()
            {
                IsBypassArenaDialog = true,
                AffirmAction = new Action(async () =>
                {
                    try
                    {
                        // SafeExit runs on a thread-pool thread once the user affirms. Any
                        // exception from it is swallowed.
                        await Task.Run(async () => { await GameService.SafeExit(true, true); });
                    }
                    catch (Exception)
                    {
                    }
                }),
                CustomContent = null,
                Header = "Exit Game",
                Icon = new PackIconMaterial() { Kind = PackIconMaterialKind.Exit },
                Message = "Are you sure you wish to exit the game?",
                IsReplacingDuplicate = true,
                DuplicationKey = "ExitGame"
            });
            #endregion Modal
        }

        public async Task CmdFocusApplication()
        {
            Console.WriteLine("CmdFocusApplication");
            // Activates the last open window in Application.Current.Windows that shows in the
            // taskbar.
            CommonWindowUtil.GlobalActivate(Application.Current.Windows.OfType<Window>().LastOrDefault(o => o.ShowInTaskbar));
        }

        public async Task CmdExitApplication()
        {
            // Application.Shutdown ends the WPF application.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Reshows the overlay for the shared dialog view without adding a message: it clears the
        /// window's minimized flag, un-minimizes the selected dialog and restores hit testing.
        /// </summary>
        public static async Task ShowDialog()
        {
            try
            {
                ModalDialogView modalDialogView = App.UnityContainer.Resolve<ModalDialogViewModel>()?.View ?? App.UnityContainer.Resolve<ModalDialogView>();
                if (modalDialogView != null)
                {
                    // Reaches the main window model through LoginWindow, as OpenDialog does,
                    // whereas HideDialog resolves MainWindowViewModel from the container.
                    MainWindowViewModel mainWindow = App.UnityContainer.Resolve<LoginWindow>().Model.MainWindow.Model;
                    mainWindow.IsDialogMinimized = false;
                    if (modalDialogView.Model.SelectedDialog != null && modalDialogView.Model.SelectedDialog.IsMinimized)
                    {
                        modalDialogView.Model.SelectedDialog.IsMinimized = false;
                    }
                    modalDialogView.IsHitTestVisible = true;
                    await mainWindow.View.MainControl.AirspaceView.AirspaceWindow.ShowOverlayAsync();
                }
            }
            catch (Exception e)
            {
                Log?.Warn(e);
            }
        }

        public static async Task HideDialog()
        {
            try
            {
                ModalDialogView modalDialogView = App.UnityContainer.Resolve<ModalDialogViewModel>()?.View ?? App.UnityContainer.Resolve<ModalDialogView>();
                if (modalDialogView != null)
                {
                    MainWindowViewModel mainWindow = App.UnityContainer.Resolve<MainWindowViewModel>();
                    // The inverse of ShowDialog: it marks the dialog minimized and turns off hit
                    // testing before hiding the overlay, then stores focus on the airspace window
                    // itself.
                    mainWindow.IsDialogMinimized = true;
                    modalDialogView.IsHitTestVisible = false;
                    await mainWindow.View.MainControl.AirspaceView.AirspaceWindow.HideOverlayAsync();
                    mainWindow.View.MainControl.AirspaceView.AirspaceWindow.StoreFocus(mainWindow.View.MainControl.AirspaceView.AirspaceWindow);
                }
            }
            catch (Exception e)
            {
                Log?.Warn(e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Passes the caller's member name unless a name is given, as IsTestViewVisible does with
        /// nameof.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns false and raises nothing when the value is equal under the default comparer;
        /// otherwise it stores the value, raises PropertyChanged for the caller and returns true.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

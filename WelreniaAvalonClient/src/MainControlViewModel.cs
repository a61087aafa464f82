/*
 * Backs the client's main shell. It holds the selected hamburger menu item, exposes Prism commands
 * that the view binds to, and derives view flags such as IsGameView and IsHomeView from that
 * selection and from the home view index. Every non-null assignment to SelectedMenuItem passes
 * through HandleHistoryChanged and SetPrevious. These two keep the History and Future stacks, used
 * by the back and forward commands, in step with the last recorded entry in _previousHistory. A 15
 * second dispatcher timer started in the constructor rotates AdvertFlipIndex while the home page
 * is shown. Other commands open web pages, copy character .ini files, load profiles, forward
 * replay actions to ReplayService and handle window and game actions through ExecuteAction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Client.View.Game;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.View.Settings;
using Welrenia.Avalon.Client.View.Web;
using Welrenia.Avalon.Communication;
using Unity;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services.Game;
using Welrenia.Avalon.Client.View.Character;
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using System.Diagnostics;
using System.IO.Packaging;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Environment = System.Environment;
using log4net;
using System.Reflection;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.View.Web;
using Microsoft.Web.WebView2.Core;
using MahApps.Metro.Controls;
using IDialogCoordinator = MahApps.Metro.Controls.Dialogs.IDialogCoordinator;
using Welrenia.Avalon.Client.View.Profile;
namespace Welrenia.Avalon.Client
{


  /// <summary>
  /// Parameters for MainWindowAction, handled in ExecuteAction. There only MRestore, MClose,
  /// MFullScreen and MSettings do work; MNavBackward, MNavForward, MNavHome and MMinimize end in a
  /// bare break.
  /// </summary>
  public enum EMainWindowAction
  {
    MRestore,
    MClose,
    MNavBackward,
    MNavForward,
    MNavHome,
    MMinimize,
    MFullScreen,
    MSettings
  }

  /// <summary>
  /// The constructor stores each new instance in the static CurrentMainControlViewModel, so code
  /// elsewhere reaches the latest instance through that property, and building a second instance
  /// replaces the first there.
  /// </summary>
  public class MainControlViewModel : INotifyPropertyChanged, IDisposable
  {
    private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public static MainControlViewModel CurrentMainControlViewModel { get; set; }

    private readonly IDialogCoordinator _dialogCoordinator;
    private readonly GroupService _groupService;
    private DispatcherTimer _advertTimer;
    private GameService _gameService;
    private bool _isDisposed;
    /// <summary>
    /// Entry for the current selection as recorded by SetPrevious. The next navigation pushes it
    /// onto History, while the back and forward commands move it to the opposite stack and then
    /// clear it.
    /// </summary>
    private HistoryEntry _previousHistory;
    /// <summary>
    /// Holds the UTC time of the last AdvertFlipIndex change. AdvertItemUpdateCallback compares
    /// against it to skip a tick that comes less than five seconds after a change.
    /// </summary>
    private DateTimeOffset _timeSinceAdvertChanged;
    /// <summary>
    /// Forward stack. Only CmdGoHistoryCommand pushes onto it, and HandleHistoryChanged empties it
    /// whenever a new navigation is recorded.
    /// </summary>
    public ConcurrentStack<HistoryEntry> Future { get; set; } = [];

    /// <summary>
    /// Starts at -1 so the first rotation step, (-1 + 1) % 3, yields 0.
    /// </summary>
    private int _advertFlipIndex = -1;

    public int AdvertFlipIndex
    {
      get => _advertFlipIndex;
      set
      {
        if (value == _advertFlipIndex) return;
        _advertFlipIndex = value;
        // Stamping the time on every change, whether from the timer or from a binding, delays the
        // next automatic flip.
        _timeSinceAdvertChanged = DateTimeOffset.UtcNow;
        OnPropertyChanged();
      }
    }

    private ApplicationCommands _applicationCommands;

    public ApplicationCommands ApplicationCommands
    {
      get => _applicationCommands;
      set
      {
        if (Equals(value, _applicationCommands)) return;
        _applicationCommands = value;
        OnPropertyChanged();
      }
    }

    private string _characterFilterText;

    public string CharacterFilterText
    {
      get => _characterFilterText;
      set
      {
        if (value == _characterFilterText) return;
        _characterFilterText = value;
        OnPropertyChanged();

        // The refresh runs only when GameService, its login settings, the selected login and its
        // view source are all present. Otherwise the text is stored and no view is refreshed.
        if (GameService?.GameLoginSettings?.SelectedLogin?.CharacterLoginViewSource is CollectionViewSource
            collectionViewSource)
        {
          ControlUtil.RefreshView(collectionViewSource, nameof(CharacterFilterText));
        }
      }
    }

    private DelegateCommand<object> _collapseDropDownButtonCommand;

    public DelegateCommand<object> CollapseDropDownButtonCommand => _collapseDropDownButtonCommand ??= new DelegateCommand<object>(async o => { await CmdCollapseDropDown(o); });

    public GameService GameService
    {
      get => _gameService;
      set
      {
        if (Equals(value, _gameService)) return;
        _gameService = value;
        OnPropertyChanged();
      }
    }

    private DelegateCommand _goFutureCommand;

    /// <summary>
    /// ObservesProperty makes Prism re-query CanExecute when IsFutureAvailable is raised. Because
    /// that property is computed from the stack, the navigation methods raise it by hand after each
    /// push, pop or clear; the same holds for IsHistoryAvailable and GoHistoryCommand.
    /// </summary>
    public DelegateCommand GoFutureCommand => _goFutureCommand ??= new DelegateCommand(async () => { await CmdGoFutureCommand(); }, () => IsFutureAvailable).ObservesProperty(() => IsFutureAvailable);

    private DelegateCommand _goHistoryCommand;

    public DelegateCommand GoHistoryCommand => _goHistoryCommand ??= new DelegateCommand(async () => { await CmdGoHistoryCommand(); }, () => IsHistoryAvailable).ObservesProperty(() => IsHistoryAvailable);

    private DelegateCommand _hideOverlayCommand;

    public DelegateCommand HideOverlayCommand => _hideOverlayCommand ??= new DelegateCommand(async () => { await CmdHideOverlayCommand(); });

    /// <summary>
    /// True only once View is assigned and the selection is its draft menu item.
    /// </summary>
    public bool IsDraftView => View != null && Equals(SelectedMenuItem, View.DraftHamburgerItem);

    private bool _isFriendsVisible;

    public bool IsFriendsVisible
    {
      get => _isFriendsVisible;
      set
      {
        if (value == _isFriendsVisible) return;
        _isFriendsVisible = value;
        OnPropertyChanged();
      }
    }

    public bool IsFutureAvailable => !Future.IsEmpty;

    private bool _isGameMode;

    public bool IsGameMode
    {
      get => _isGameMode;
      set
      {
        if (value == _isGameMode) return;
        _isGameMode = value;
        OnPropertyChanged();
      }
    }

    public bool IsGameUpdateAvailable { get; set; }

    /// <summary>
    /// Matches only a HamburgerMenuItem whose Tag is a GameView. The SelectedMenuItem setter copies
    /// this flag into GameService.IsGameViewFocused.
    /// </summary>
    public bool IsGameView => SelectedMenuItem is HamburgerMenuItem { Tag: GameView };

    private bool _isHidingGameOverlay;

    public bool IsHidingGameOverlay
    {
      get => _isHidingGameOverlay;
      set
      {
        if (value == _isHidingGameOverlay) return;
        _isHidingGameOverlay = value;
        OnPropertyChanged();
      }
    }
    public bool IsHistoryAvailable => !History.IsEmpty;

    /// <summary>
    /// Casts the view mode back to int and accepts 0 through 4. For example, a home index of 2
    /// counts as a home view unless the game item is selected, while 5 never does.
    /// </summary>
    public bool IsHomeView => (int)ViewMode is >= 0 and <= 4 && !IsGameView;

    public bool IsLobbyView => View != null && Equals(SelectedMenuItem, View.DraftHamburgerItem);

    private bool _isModal;

    public bool IsModal
    {
      get => _isModal;
      set
      {
        if (value == _isModal) return;
        _isModal = value;
        OnPropertyChanged();
      }
    }

    public bool IsProfileView => ViewMode is EHomeViewMode.Profile;

    private bool _isVideoPopoutVisible;

    public bool IsVideoPopoutVisible
    {
      get => _isVideoPopoutVisible;
      set
      {
        if (value == _isVideoPopoutVisible) return;
        _isVideoPopoutVisible = value;
        OnPropertyChanged();
        // Hiding the popout resets its URL to about:blank, which in turn runs BrowserUrlChanged
        // through the PopoutBrowserUrl setter. Showing it leaves the URL as it is.
        if (!value)
        {
          PopoutBrowserUrl = "about:blank";
        }
      }
    }

    public bool IsWebViewRequired => ViewMode is EHomeViewMode.Profile or EHomeViewMode.Home;

    public LoginService LoginService { get; set; }

    private MainWindow _mainWindow;

    public MainWindow MainWindow
    {
      get => _mainWindow;
      set
      {
        if (Equals(value, _mainWindow)) return;
        _mainWindow = value;
        OnPropertyChanged();
      }
    }

    private DelegateCommand<object> _mainWindowAction;

    public DelegateCommand<object> MainWindowAction =>
      _mainWindowAction ??= new DelegateCommand<object>(ExecuteAction);

    private HamburgerMenuItemCollection _menuOptionItems;

    public HamburgerMenuItemCollection MenuOptionItems
    {
      get => _menuOptionItems;
      set
      {
        if (Equals(value, _menuOptionItems)) return;
        _menuOptionItems = value;
        OnPropertyChanged();
      }
    }

    private DelegateCommand _openWelreniaWebsiteCommand;

    public DelegateCommand OpenWelreniaWebsiteCommand =>
      _openWelreniaWebsiteCommand ??= new DelegateCommand(async () => { await CmdOpenWelreniaWebsiteCommand(); });

    private DelegateCommand _openWelreniaWebStatisticsCommand;

    public DelegateCommand OpenWelreniaWebStatisticsCommand =>
      _openWelreniaWebStatisticsCommand ??= new DelegateCommand(async () => { await CmdOpenWelreniaWebStatisticsCommand(); });

    private DelegateCommand _openDiscordWebCommand;

    public DelegateCommand OpenDiscordWebCommand =>
      _openDiscordWebCommand ??= new DelegateCommand(async () => { await CmdOpenDiscordWebCommand(); });

    private DelegateCommand _openPatchNotesWebCommand;

    public DelegateCommand OpenPatchNotesWebCommand =>
      _openPatchNotesWebCommand ??= new DelegateCommand(async () => { await CmdOpenPatchNotesWebCommand(); });

    private DelegateCommand _openTwitchWebCommand;

    public DelegateCommand OpenTwitchWebCommand =>
      _openTwitchWebCommand ??= new DelegateCommand(async () => { await CmdOpenTwitchWebCommand(); });

    
    private string _popoutBrowserUrl;

    public string PopoutBrowserUrl
    {
      get => _popoutBrowserUrl;
      set
      {
        if (value == _popoutBrowserUrl) return;
        _popoutBrowserUrl = value;
        OnPropertyChanged();
        // The returned task is not awaited, so the setter returns without waiting for
        // ReplayService to finish handling the new URL.
        BrowserUrlChanged().ConfigureAwait(false);
      }
    }

    private DelegateCommand<object> _replaceCharacterIniCommand;

    /// <summary>
    /// The chosen file is copied into a welrenia subfolder of the game's roaming settings folder and
    /// named after the character, overwriting any existing copy. For a character named Aldric, the
    /// target is Aldric-17.ini. Copy errors, such as a missing subfolder, are logged as warnings.
    /// Cancelling the dialog copies nothing.
    /// </summary>
    public DelegateCommand<object> ReplaceCharacterIniCommand => _replaceCharacterIniCommand ??= new DelegateCommand<object>(async o => { await CmdReplaceCharacterIniCommand(o); });

    /// <summary>
    /// Set once in the constructor. The replay commands below only forward to this service.
    /// </summary>
    public ReplayService ReplayService { get; }

    private DelegateCommand _resyncReplayCommand;

    public DelegateCommand ResyncReplayCommand => _resyncReplayCommand ??= new DelegateCommand(async () => { await ResyncReplayCommandAsync(); });

    /// <summary>
    /// Back stack of menu items with their history index. HandleHistoryChanged pushes onto it,
    /// CmdGoHistoryCommand pops from it, and CmdGoFutureCommand pushes the entry it is leaving.
    /// </summary>
    public ConcurrentStack<HistoryEntry> History { get; set; } = [];

    private object _selectedMenuItem;

    public object SelectedMenuItem
    {
      get => _selectedMenuItem;
      set
      {
        // Null is ignored, so the selection cannot be cleared; SetGameViewCommand with no View
        // therefore leaves the selection as it was.
        if (value == null) return;

        // History is recorded before the field changes, because HandleHistoryChanged compares the
        // incoming item with the entry held for the current one.
        if (value != null)
          HandleHistoryChanged(_previousHistory, value);

        _selectedMenuItem = value;
        // ViewMode and the Is... flags are computed, so their changes are raised here, where their
        // inputs change.
        OnPropertyChanged(nameof(ViewMode));
        OnPropertyChanged();
        OnPropertyChanged(nameof(IsGameView));
        OnPropertyChanged(nameof(IsHomeView));
        if (GameService != null) GameService.IsGameViewFocused = IsGameView;
        OnPropertyChanged(nameof(IsDraftView));
        // SetPrevious runs after the assignment, so it records the new item together with the
        // history index its view model holds at this moment.
        SetPrevious();
        TryUpdateTabControlFocus();
      }
    }

    private UserItemModel _selectedProfileUser;

    public UserItemModel SelectedProfileUser
    {
      get => _selectedProfileUser;
      set
      {
        if (Equals(value, _selectedProfileUser)) return;
        _selectedProfileUser = value;
        OnPropertyChanged();
      }
    }

    private DelegateCommand _setHomeViewCommand;

    public DelegateCommand SetHomeViewCommand => _setHomeViewCommand ??= new DelegateCommand(async () => { await CmdSetHomeViewCommand(); });

    private DelegateCommand _shareReplaySuggestionCommand;
    public DelegateCommand ShareReplaySuggestionCommand =>
      _shareReplaySuggestionCommand ??= new DelegateCommand(async () => { await ShareReplaySuggestionCommandAsync(); });

    /// <summary>
    /// The three replay commands only await the matching ReplayService call and change no state in
    /// this class.
    /// </summary>
    public async Task ShareReplaySuggestionCommandAsync()
    {
      await ReplayService.SuggestReplay();
    }

    private DelegateCommand _toggleReplaySyncCommand;
    public DelegateCommand ToggleReplaySyncCommand =>
      _toggleReplaySyncCommand ??= new DelegateCommand(async () => { await ToggleReplaySyncCommandAsync(); });

    public async Task ToggleReplaySyncCommandAsync()
    {
      await ReplayService.ToggleReplaySync();
    }

    public async Task ResyncReplayCommandAsync()
    {
      await ReplayService.ResyncReplay();
    }

    /// <summary>
    /// Blank URLs are not reported. The about:blank value set when the popout hides is not blank,
    /// so it is reported.
    /// </summary>
    private async Task BrowserUrlChanged()
    {
      if (!string.IsNullOrWhiteSpace(PopoutBrowserUrl))
      {
        await ReplayService.BrowserUrlChanged();
      }
    }

    public UpdateService UpdateService { get; set; }

    private MainControl _view;

    public MainControl View
    {
      get => _view;
      set
      {
        if (Equals(value, _view)) return;
        _view = value;
        // Assigning the view selects its home item at once through the SelectedMenuItem setter,
        // which records the home item as the first previous entry when it supports history.
        SelectedMenuItem = _view.HomeHamburgerItem;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Reads the index from the static HomeViewModel.CurrentHomeViewModel on every access, so that
    /// instance must exist before this or any flag built on it is read. Nothing here raises a
    /// change when only that index moves.
    /// </summary>
    public EHomeViewMode ViewMode => (EHomeViewMode)HomeViewModel.CurrentHomeViewModel.SelectedHomeViewIndex;

   
    private DelegateCommand<object> _viewProfile;

    public DelegateCommand<object> ViewProfile =>
      _viewProfile ??= new DelegateCommand<object>(async o => { await CmdViewProfileCommand(o); });

    public MainControlViewModel(ApplicationCommands applicationCommands,
                                GroupService groupService,
                                DialogCoordinator dialogCoordinator,
                                GameService gameService,
                                UpdateService updateService,
                                LoginService loginService,
                                ReplayService replayService)
    {
      MainControlViewModel.CurrentMainControlViewModel = this;
      _groupService = groupService;
      LoginService = loginService;
      ReplayService = replayService;
      ApplicationCommands = applicationCommands;
      _dialogCoordinator = dialogCoordinator;
   

      GameService = gameService;
      UpdateService = updateService;

      // The timer is built inside a dispatcher Invoke, so Dispatcher.CurrentDispatcher is the
      // application's dispatcher and every AdvertItemUpdateCallback tick runs on the UI thread,
      // whatever thread constructs this object.
      Application.Current.Dispatcher.Invoke(async () =>
      {
        _advertTimer = new DispatcherTimer(TimeSpan.FromSeconds(15), DispatcherPriority.Normal, AdvertItemUpdateCallback, Dispatcher.CurrentDispatcher);
        _advertTimer.Start();
      });
    }

    public async Task CmdHideOverlayCommand()
    {
      // The same button hides the game overlay and brings it back.
      IsHidingGameOverlay = !IsHidingGameOverlay;
    }

    /// <summary>
    /// Marks the instance disposed and stops the advert timer so no further ticks arrive. It then
    /// hides the video popout, whose setter also resets the popout URL and reports that change to
    /// ReplayService.
    /// </summary>
    public void Dispose()
    {
      _isDisposed = true;
      _advertTimer?.Stop();

      IsVideoPopoutVisible = false;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    

    /// <summary>
    /// Moves both logical and keyboard focus to the tab content presenter through the application
    /// dispatcher. The SelectedMenuItem setter calls it after each selection.
    /// </summary>
    public void TryUpdateTabControlFocus()
    {
      try
      {
        Application.Current.Dispatcher.Invoke(async () =>
        {
          View.TabContentPresenter.Focus();
          Keyboard.Focus(View.TabContentPresenter);
        });
      }
      catch (Exception ex)
      {
        _log?.Warn(ex);
      }
    }

    /// <summary>
    /// Returns to the home item and the Home page first, so the popup opens over the home view. The
    /// popup page is profile.php on the host named in App.WelreniaWebsite.
    /// </summary>
    public async Task CmdOpenWelreniaWebStatisticsCommand()
    {
      await CmdSetHomeViewCommand(true);

      HomeViewModel.CurrentHomeViewModel.SelectedHomeViewIndex = (int)EHomeViewMode.Home;

      Uri uri = new Uri("https://" + App.WelreniaWebsite + "/profile.php");
      OpenWebPopup(uri);
      
    }

    public async Task CmdOpenWelreniaWebsiteCommand()
    {
      await CmdSetHomeViewCommand(true);

      HomeViewModel.CurrentHomeViewModel.SelectedHomeViewIndex = (int)EHomeViewMode.Home;
      
      Uri uri = new Uri("https://" + App.WelreniaWebsite);
      OpenWebPopup(uri);
      

  
    }

    public async Task CmdOpenPatchNotesWebCommand()
    {
      Uri uri = new Uri("https://patchnotes.example/Season-Updates-19f2242e5e77803da845f765d48e1744?pvs=97#19f2242e5e778076ba6ed3ffb59bd0ec");
      OpenWebPopup(uri);
      
      

    }
    
    

    /// <summary>
    /// Resolves the popup window from the Unity container and sets its model's address before Show,
    /// so the window has its address when it appears. A null resolution opens nothing.
    /// </summary>
    public void OpenWebPopup(Uri uri)
    {
      WebPopupWindow webPopup = App.UnityContainer.Resolve<WebPopupWindow>();
      if (webPopup != null)
      {
        webPopup.Model.WebAddressUri = uri;
        webPopup.Show();
      }
    }

    /// <summary>
    /// Records the current selection only when it is a HamburgerMenuIconItem whose Tag is a
    /// FrameworkElement with an ISupportHistory data context. For any other selection the earlier
    /// entry is kept.
    /// </summary>
    private void SetPrevious()
    {
      if (SelectedMenuItem is HamburgerMenuIconItem { Tag: FrameworkElement { DataContext: ISupportHistory {HistoryIndex: var selectedIndex} } } selectedHamburgerMenuIconItem)
        _previousHistory = new HistoryEntry()
        {
          Index = selectedIndex,
          Item = selectedHamburgerMenuIconItem
        };
    }

    /// <summary>
    /// Turns the entry for the page being left into a History entry. Nothing is pushed when there
    /// is no previous entry, when the next item is not a HamburgerMenuIconItem, or when it is the
    /// same item at the same history index, so reselecting the current page changes no history.
    /// Example: on the home item at index 0, choosing the draft item pushes {home, 0} and empties
    /// Future, so going forward is no longer possible.
    /// </summary>
    private void HandleHistoryChanged(HistoryEntry previousEntry ,object next)
    {
      if (previousEntry == null) return;
      if (next is HamburgerMenuIconItem nextMenuItem)
      {
        int nextIndex = 0;
        if (nextMenuItem == previousEntry.Item && nextMenuItem.Tag is FrameworkElement { DataContext: ISupportHistory nextData } && nextData.HistoryIndex == previousEntry.Index)
        {
          return;
        }
        else
          nextIndex = previousEntry.Index;

        History.Push(new HistoryEntry()
        {
           Item = previousEntry.Item,
           Index = nextIndex
        });
        // A new navigation discards the forward path.
        Future.Clear();
        OnPropertyChanged(nameof(IsFutureAvailable));
        OnPropertyChanged(nameof(IsHistoryAvailable));
      }
    }

    /// <summary>
    /// Pops the last entry, moves the current entry to Future and clears _previousHistory before
    /// selecting. The clearing matters: the SelectedMenuItem setter then finds no previous entry,
    /// so HandleHistoryChanged neither pushes the current page back onto History nor empties
    /// Future. With an empty History nothing happens.
    /// </summary>
    public async Task CmdGoHistoryCommand()
    {
      if (History.TryPop(out HistoryEntry result))
      {
        if (_previousHistory != null)
        {
          Future.Push(_previousHistory);
          OnPropertyChanged(nameof(IsFutureAvailable));
          _previousHistory = null;
        }

        // The saved index is put back on the target's view model before selection, so SetPrevious
        // then records that same index for the new current entry.
        if (result.Item.Tag is FrameworkElement { DataContext: ISupportHistory iSupportHistory })
        {
          iSupportHistory.HistoryIndex = result.Index;
        }
        SelectedMenuItem = result.Item;
        OnPropertyChanged(nameof(IsHistoryAvailable));
      }
      
    }

    /// <summary>
    /// Mirrors CmdGoHistoryCommand. It pops from Future, pushes the current entry onto History and
    /// clears _previousHistory, so the selection is not treated as a new navigation that would
    /// empty Future.
    /// </summary>
    public async Task CmdGoFutureCommand()
    {
      if (Future.TryPop(out HistoryEntry result))
      {
        if (_previousHistory != null)
        {
          History.Push(_previousHistory);
          OnPropertyChanged(nameof(IsHistoryAvailable));
          _previousHistory = null;
        }

        if (result.Item.Tag is FrameworkElement { DataContext: ISupportHistory iSupportHistory })
        {
          iSupportHistory.HistoryIndex = result.Index;
        }
        SelectedMenuItem = result.Item;
        OnPropertyChanged(nameof(IsFutureAvailable));
      }
      
      

    }

    public async Task CmdOpenTwitchWebCommand()
    {
      try
      {
        // UseShellExecute lets the shell open the URL with its default handler. Any failure to
        // start is ignored.
        Process.Start(new ProcessStartInfo("https://twitch.tv/examplechannel") { UseShellExecute = true, Verb = "open" });
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Closes a DropDownButton passed as the command parameter; any other parameter is ignored.
    /// </summary>
    public async Task CmdCollapseDropDown(object obj)
    {
      if (obj is DropDownButton dropDownButton)
      {
        dropDownButton.IsExpanded = false;
      }
    }

    public async Task CmdOpenDiscordWebCommand()
    {
      try
      {
        Process.Start(new ProcessStartInfo("https://discord.com/channels/100000000000000001/100000000000000001") { UseShellExecute = true, Verb = "open" });
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Only UserItemModel parameters are handled. LoadProfile is called without args, so the
    /// profile's class filters stay as they are.
    /// </summary>
    public async Task CmdViewProfileCommand(object obj)
    {
      if (obj is UserItemModel selectedUser)
      {
        LoadProfile(selectedUser);
      }
    }

    /// <summary>
    /// Carries the classes to check among the profile's class filters. The default empty list
    /// unchecks every filter when passed to LoadProfile.
    /// </summary>
    public class ProfileLoadingArgs
    {
      public List<EAvalonValidClassBans> ClassFilters { get; set; } = [];
    }

    /// <summary>
    /// With args, the resolved ProfileViewModel has match details hidden and each class filter
    /// checked only if its class is in args.ClassFilters; the page then switches to Profile and
    /// ChangeUser is called with true. For example, ClassFilters of [A] checks A's filter and
    /// unchecks the others. Without args, only the page switches and SelectedProfileUser is set,
    /// raising its change notification.
    /// </summary>
    public void LoadProfile(UserItemModel userItemModel, ProfileLoadingArgs args = null)
    {
      if (args != null)
      {
        if (App.UnityContainer.Resolve<ProfileViewModel>() is ProfileViewModel profileViewModel)
        {
          profileViewModel.IsMatchDetailsVisible = false;
          foreach (ClassCompositeItemModel classCompositeItemModel in profileViewModel.SelectedClassFilters)
          {
            classCompositeItemModel.IsChecked = args.ClassFilters.Contains(classCompositeItemModel.Class);
          }

          HomeViewModel.CurrentHomeViewModel.SelectedHomeViewIndex = (int)EHomeViewMode.Profile;
          profileViewModel.ChangeUser(userItemModel, true);
        }
      }
      else
      {
        HomeViewModel.CurrentHomeViewModel.SelectedHomeViewIndex = (int)EHomeViewMode.Profile;
        SelectedProfileUser = userItemModel;
      }
    }

    /// <summary>
    /// Selecting the home item goes through the SelectedMenuItem setter, so it is recorded in
    /// history. With no View nothing changes.
    /// </summary>
    public async Task CmdSetHomeViewCommand(bool command = true)
    {
      ThreadUtil.InvokeIfNecessary(() =>
      {
        if (View != null)
        {
          SelectedMenuItem = View.HomeHamburgerItem;
        }
      });
    }

    public async Task CmdReplaceCharacterIniCommand(object obj)
    {
      try
      {
        if (obj is CharacterLoginItemModel selectedCharacter)
        {
          var gamerFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Electronic Arts", "Dark Age of Camelot");
          var openFileDialog = new System.Windows.Forms.OpenFileDialog() { InitialDirectory = gamerFolder, RestoreDirectory = true, Title = "Locate Game Directory Character .ini", Filter = "Game Character Configuration (.ini)|*.ini" };
          if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
          {
            if (!string.IsNullOrWhiteSpace(openFileDialog.FileName))
            {
              File.Copy(openFileDialog.FileName, Path.Combine(gamerFolder, "welrenia", selectedCharacter.GameCharacter.Name + "-17.ini"), true);
            }
          }
        }
      }
      catch (Exception e)
      {
        _log?.Warn(e);
      }
    }

    /// <summary>
    /// Async void so it fits the action that DelegateCommand&lt;object&gt; takes. Parameters of any
    /// other type do nothing, and an enum value outside the listed cases throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private async void ExecuteAction(object obj)
    {
      if (obj is EGameActionCommand)
      {
        switch ((EGameActionCommand)obj)
        {
          case EGameActionCommand.Logout:
            break;
          case EGameActionCommand.CharacterSelect:
            break;

          case EGameActionCommand.ExitGame:
            break;
          case EGameActionCommand.LaunchGame:
          // Both launch values run the same steps here: close the login settings, collapse the
          // play button and start the game, all inside ThreadUtil.InvokeIfNecessary, with any
          // exception ignored.
          case EGameActionCommand.LaunchGameHidden:
          {
            try
            {
              ThreadUtil.InvokeIfNecessary(() =>
              {
                GameService.GameLoginSettings.IsLoginSettingsOpen = false;
                GameService.IsPlayButtonExpanded = false;

                _gameService.StartGame();
              });
            }
            catch (Exception e)
            {
              // ignored
            }

            break;
          }
          default:
            throw new ArgumentOutOfRangeException();
        }
      }

      if (obj is EMainWindowAction)
      {
        switch ((EMainWindowAction)obj)
        {
          case EMainWindowAction.MRestore:
            Application.Current.Invoke(() =>
            {
              try
              {
                // A minimized window is set back to Normal before it is activated, brought into
                // view and shown.
                if (Application.Current.MainWindow is Window mainWindow)
                {
                  if (mainWindow.WindowState == WindowState.Minimized)
                  {
                    mainWindow.WindowState = WindowState.Normal;
                  }

                  mainWindow?.Activate();
                  mainWindow.BringIntoView();
                  mainWindow.Show();
                }
              }
              catch (Exception e)
              {
                // ignored
              }
            });
            break;
          case EMainWindowAction.MClose:
            Application.Current.Invoke(() =>
            {
              try
              {
                Application.Current.Shutdown();
              }
              catch (Exception e)
              {
                // ignored
              }
            });
            break;

          case EMainWindowAction.MNavBackward:
            break;
          case EMainWindowAction.MNavForward:
            break;
          case EMainWindowAction.MNavHome:
            break;
          case EMainWindowAction.MMinimize:
            break;
          case EMainWindowAction.MFullScreen:
          {
            try
            {
              // Full screen is toggled only while the game view does not have focus; otherwise
              // this action does nothing.
              if (!GameService.IsGameViewFocused)
                MainWindow.Model.IsFullScreen = !MainWindow.Model.IsFullScreen;
            }
            catch (Exception e)
            {
              // ignored
            }

            break;
          }
          case EMainWindowAction.MSettings:
            GameService.GameLoginSettings.IsLoginSettingsOpen = true;
            // The game login settings sit in the first tab of the settings view.
            await ApplicationCommands.CmdOpenSettingsCommand();
            // The tab is set only when the settings menu item's Tag is a SettingsView, after the
            // settings command has completed.
            if (View?.SettingsHamburgerItem.Tag is SettingsView settingsView)
              settingsView.Model.SettingsSelectedIndex = 0;
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }


    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters call this with no
    /// argument. Computed properties are raised by name from the setters that feed them.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// With no View this passes null, which the SelectedMenuItem setter ignores.
    /// </summary>
    public void SetGameViewCommand()
    {
      SelectedMenuItem = View?.GameHamburgerItem;
    }

    /// <summary>
    /// Flips to the next advert only while the view is visible and shows the Home page of the home
    /// view. Rotation is modulo 3: 0, 1, 2, 0 and so on. A tick within five seconds of the last
    /// change is skipped, so an index set by hand three seconds before a tick holds until the tick
    /// fifteen seconds later. Exceptions are swallowed.
    /// </summary>
    private void AdvertItemUpdateCallback(object sender, EventArgs e)
    {
      try
      {
        if (View is { IsVisible: true } && IsHomeView && ViewMode is EHomeViewMode.Home)
        {
          if (DateTimeOffset.UtcNow - _timeSinceAdvertChanged < TimeSpan.FromSeconds(5))
          {
            return;
          }
          int nextFlip = (AdvertFlipIndex + 1) % 3;
          AdvertFlipIndex = nextFlip;
        }
      }
      catch (Exception exception)
      {
        
      }


    }
  }

}

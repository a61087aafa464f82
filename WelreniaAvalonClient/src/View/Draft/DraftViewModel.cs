/*
 * Drives a WPF draft screen: it reads the draft information and status stored on the logged-in
 * user, derives visibility flags and status text from the current pick's turn type, and sends each
 * user action to the server as an HTTP request through an auth client. Live status arrives through
 * the static UserItemModel.DraftStatusUpdated event, whose handler raises change notifications for
 * the derived properties so bindings re-read them. Choosing a class or a player starts background
 * loads of scoreboards and class statistics, cached per class id and per user id in two concurrent
 * dictionaries. Once the draft is complete, the screen lists the user's own game scoreboards and
 * lets a player or group leader suggest a class for a teammate through a structured chat message
 * that HandleClickUniqueChat can turn back into a selection.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Arena;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Flyout.Lobby;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.SignalR;
using Welrenia.Avalon.Communication.DataObject.Web;
using RalvoZa.Controllers.Group;
using RalvoZa.Controllers.Lobby;
using log4net;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Unity;
using ServiceStack;
using Unity;

namespace Welrenia.Avalon.Client.View.Draft;

/// <summary>
/// Implements INotifyPropertyChanged for WPF binding. Most read-only properties are computed on
/// every get, so they refresh only when some method raises a notification for their name.
/// </summary>
public class DraftViewModel : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// The logger is named after the declaring type. It is written to from the catch blocks of
    /// RefreshScoreboards, CmdRefreshCommand, UpdateClassComposite and UpdatePlayerComposite.
    /// </summary>
    private readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Belongs to the latest UpdatePlayerComposite call. Each call cancels the previous source
    /// before replacing it.
    /// </summary>
    private CancellationTokenSource? _suggestedClassCts;
    /// <summary>
    /// Last seen value of IsPromoteDemoteCaptainButtonVisible. The DraftStatusText getter compares
    /// against it so that OnDraftStarting runs only when the flag turns from false to true.
    /// </summary>
    private bool _wasAwaitingCaptains;
    /// <summary>
    /// Last seen value of CurrentStatus.IsDraftComplete. The DraftStatusText getter calls
    /// OnDraftComplete whenever the flag differs from this value, then stores the new value.
    /// </summary>
    private bool _wasComplete;

    /// <summary>
    /// Asks the Unity container on every access, so the instance returned depends on how
    /// DraftViewModel is registered there.
    /// </summary>
    public static DraftViewModel CurrentDraftViewModel => App.UnityContainer.Resolve<DraftViewModel>();
    public ApplicationCommands ApplicationCommands { get; }

    private string _banFilterText;
    private CollectionViewSource _characterBanCollectionViewSource;
    private ObservableCollection<ClassCompositeItemModel> _characterClasses = new ObservableCollection<ClassCompositeItemModel>();
    private DelegateCommand<object>? _demoteCaptainCommand;
    private DelegateCommand? _destroyDraftCommand;
    private DelegateCommand? _formGroupsCommand;
    private HomeViewModel _homeViewModel;
    private bool _isDraftControlsExpanded;
    private bool _isFilteringAvailable = true;
    private bool _isFilteringBanned;
    private bool _isSubmittingCoin;
    private DelegateCommand _joinCaptainCommand;
    private DelegateCommand _moveLobbyCommand;
    private DelegateCommand? _moveVoiceTeamsCommand;
    private DelegateCommand<object>? _promoteCaptainCommand;
    private DelegateCommand? _randomSubmitCommand;
    /// <summary>
    /// Keyed by the numeric class value. Entries are added with TryAdd, so the first model stored
    /// for an id stays in place.
    /// </summary>
    private ConcurrentDictionary<int, ClassCompositeItemModel> _recentClassHistory = new();
    /// <summary>
    /// Keyed by user id. UpdatePlayerComposite adds entries with TryAdd, so the first composite
    /// created for a user is reused, and SelectedCompositePlayer reads from here.
    /// </summary>
    private ConcurrentDictionary<Guid, DraftPlayerCompositeItemModel> _recentMatchHistory = new();
    private DelegateCommand? _refreshCommand;
    private double _remainingTime;
    private DelegateCommand? _restartDraftCommand;
    private DelegateCommand<object>? _saveSettingChangesCommand;
    private ClassCompositeItemModel? _selectedClass;
    private LegacyScoreboardItemModel _selectedDraftScoreboard;
    private Guid _selectedPlayer;
    private Guid _selectedTeamPlayer;
    private DelegateCommand<object>? _setRoleCommand;
    private DelegateCommand? _shareSuggestCommand;
    private DelegateCommand? _startDraftCommand;
    private DelegateCommand? _submitCoinCommand;
    private DelegateCommand<object>? _submitTurnCommand;
    private DelegateCommand<object>? _suggestCharacterPickCommand;
    private DelegateCommand? _toggleGroupDuringPickCommand;
    private DelegateCommand? _togglePreventCaptainCommand;

    /// <summary>
    /// Text typed into the class search box. It is matched against ClassString in
    /// CharacterBanCollectionViewSourceOnFilter.
    /// </summary>
    public string BanFilterText
    {
        get => _banFilterText;
        set
        {
            if (value == _banFilterText) return;
            _banFilterText = value;
            OnPropertyChanged(nameof(BanFilterText));

            // Runs after the notification so the refreshed view filters with the new text.
            HandleBanTextChanged(value);
        }
    }

    /// <summary>
    /// Re-applies the filter on a thread-pool task. When the text is not blank and exactly one
    /// class survives the filter, that class is selected automatically. For example, a search that
    /// matches a single ClassString sets SelectedClass, and its setter then starts loading that
    /// class's data.
    /// </summary>
    private void HandleBanTextChanged(string value)
    {
        Task.Run(async () =>
        {
            await ControlUtil.RefreshView(CharacterBanCollectionViewSource, "HandleBanTextChanged");
            if (!string.IsNullOrWhiteSpace(value))
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    var models = CharacterBanCollectionViewSource.View.OfType<ClassCompositeItemModel>().ToList();
                    if (models.Count == 1)
                    {
                        SelectedClass = models.FirstOrDefault();
                    }
                });
        });
    }

    /// <summary>
    /// Dispatches on the runtime type of the command parameter. A Guid submits a player pick, a
    /// TeamTickerView sends a coin flip request, a Content3DView plays its rotation and then
    /// submits, and a ClassCompositeItemModel submits a class choice. Each branch mutates
    /// CurrentStatus.CurrentPick in place and sends it as the DraftPick.
    /// </summary>
    public async Task CmdSubmitTurnCommand(object obj)
    {
        // Clears the search first, so the class list is unfiltered again after any submission.
        BanFilterText = string.Empty;

        if (obj is Guid id)
            using (var cl = LoginService.GetDefaultAuthClient())
            {
                var pick = CurrentStatus.CurrentPick;
                pick.PlayerIdResult = id;
                // A player pick is sent only when a draft id is present and non-empty.
                if (CurrentInformation != null && CurrentInformation.DraftId != Guid.Empty)
                {
                    await HttpUtil.Request<SubmitDraftTurnResponse>(cl, new SubmitDraftTurn
                    {
                        DraftId = CurrentInformation.DraftId,
                        DraftPick = pick
                    });
                }
            }

        if (obj is TeamTickerView ticker)
        {
            // IsSubmittingCoin blocks a second coin submission while one is in flight. Returning
            // here ends the whole method, which is harmless because the later branches match other
            // types.
            if (IsSubmittingCoin) return;
            try
            {
                IsSubmittingCoin = true;
                using var cl = LoginService.GetDefaultAuthClient();

                var pick = CurrentStatus.CurrentPick;
                if (pick != null && pick.TurnType == ETurnType.Coin)
                {
                    pick.ClassResult = 1;

                    if (CurrentInformation != null)
                    {
                        // This branch uses FlipCoinRequest, while the Content3DView branch below
                        // submits the same coin pick through SubmitDraftTurn.
                        await HttpUtil.Request<FlipCoinRequestResponse>(cl, new FlipCoinRequest
                        {
                            DraftId = CurrentInformation.DraftId,
                            DraftPick = pick,
                        });
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Reset in finally so the guard is released even when the request throws.
                IsSubmittingCoin = false;
            }
        }

        // Uses the same IsSubmittingCoin guard as the ticker branch. The flag stays set through
        // the rotation and the pause, so repeated clicks during the animation are ignored.
        if (obj is Content3DView view)
        {
            if (IsSubmittingCoin) return;
            try
            {
                IsSubmittingCoin = true;

                // ConfigureAwait(true) resumes on the captured context, here the UI thread, after
                // the rotation call completes.
                await view.CmdRotateContentCommand().ConfigureAwait(true);

                // Fixed three-second pause between the end of the rotation call and the
                // submission.
                await Task.Delay(3000);
                using var cl = LoginService.GetDefaultAuthClient();
                // The current pick is read after the pause. If the turn is no longer a coin turn
                // by then, nothing is sent.
                var pick = CurrentStatus.CurrentPick;
                if (pick != null && pick.TurnType == ETurnType.Coin)
                {
                    pick.ClassResult = 1;

                    if (CurrentInformation != null)
                    {
                        await HttpUtil.Request<SubmitDraftTurnResponse>(cl, new SubmitDraftTurn
                        {
                            DraftId = CurrentInformation.DraftId,
                            DraftPick = pick
                        });
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsSubmittingCoin = false;
            }
        }

        if (obj is ClassCompositeItemModel charClass)
        {
            using var cl = LoginService.GetDefaultAuthClient();
            var pick = CurrentStatus.CurrentPick;

            // The class enum's numeric value is stored as the pick's ClassResult.
            // RefreshClassPicks later compares ban picks against the same numeric value.
            pick.ClassResult = (int) charClass.Class;

            if (CurrentInformation != null)
            {
                await HttpUtil.Request<SubmitDraftTurnResponse>(cl, new SubmitDraftTurn
                {
                    DraftId = CurrentInformation.DraftId,
                    DraftPick = pick
                });
            }
        }
    }

    /// <summary>
    /// Captain at index 1 followed by every pick result with TeamIndex 1, without duplicates. For
    /// example, captains [A, B] and team-1 picks [C, B] give [B, C]. A new collection is built on
    /// every get.
    /// </summary>
    public ObservableCollection<Guid> BlueTeamMembers
    {
        get
        {
            // Because of the null-conditional chain this is a Guid?. It is null when there is no
            // status or captain list, and Guid.Empty when index 1 does not exist; the check below
            // drops both.
            var capt = CurrentStatus?.Captains?.ElementAtOrDefault(1);
            var picks = CurrentStatus?.Picks?
                            .Where(o => o.PlayerIdResult.HasValue && o.TeamIndex == 1).Select(o => o.PlayerIdResult!.Value)
                        ?? new List<Guid>();

            var captains = capt != null && capt != Guid.Empty
                ? new[] { capt.Value }
                : Array.Empty<Guid>();
            // Union keeps first occurrences in order, so the captain always comes first and a
            // captain also listed as a pick appears once.
            return new ObservableCollection<Guid>(captains.Union(picks));
        }
    }

    /// <summary>
    /// Built in the constructor over CharacterClasses, grouped and sorted by realm. Its Filter
    /// event is CharacterBanCollectionViewSourceOnFilter.
    /// </summary>
    public CollectionViewSource CharacterBanCollectionViewSource
    {
        get => _characterBanCollectionViewSource;
        set
        {
            if (Equals(value, _characterBanCollectionViewSource)) return;
            _characterBanCollectionViewSource = value;
            OnPropertyChanged(nameof(CharacterBanCollectionViewSource));
        }
    }

    public ObservableCollection<ClassCompositeItemModel> CharacterClasses
    {
        get => _characterClasses;
        set
        {
            if (Equals(value, _characterClasses)) return;
            _characterClasses = value;
            OnPropertyChanged(nameof(CharacterClasses));
        }
    }

    public ChatService ChatService { get; }
    /// <summary>
    /// Created in the constructor with a 300 ms interval and UpdateTimeCallback as its tick
    /// handler.
    /// </summary>
    public DispatcherTimer CountdownTimer { get; set; }

    /// <summary>
    /// Runs on the UI thread through ThreadUtil. CurrentInformation is always re-notified. The
    /// class flags are recomputed only while the ban list or the post-draft suggestion panel is
    /// shown, because only those panels display them.
    /// </summary>
    public void UpdateButtonVisibility()
    {
        ThreadUtil.InvokeIfNecessary(() =>
        {
            OnPropertyChanged(nameof(CurrentInformation));
            if (IsSuggestCharacterPickVisible || IsBanListVisible)
            {
                OnPropertyChanged(nameof(IsBanListVisible));
                OnPropertyChanged(nameof(IsSuggestCharacterPickVisible));
                RefreshClassPicks();
            }
        });
    }

    /// <summary>
    /// Recomputes IsBanned and IsAvailable for every class, then re-runs the filter. A class is
    /// banned when any Ban pick carries its numeric value as ClassResult. Once the draft is
    /// complete and the selected composite player has ArenaPlayed data, a class is available only
    /// if that player's ArenaClasses contain its id. In every other case it is available.
    /// </summary>
    private void RefreshClassPicks()
    {
        foreach (var characterClass in CharacterClasses)
        {
            var bans = (CurrentStatus != null && CurrentStatus.Picks.Any(o =>
                o.ClassResult is { } && o.TurnType == ETurnType.Ban && o.ClassResult == (int) characterClass.Class));

            characterClass.IsBanned = bans;

            if (CurrentStatus != null && CurrentStatus.IsDraftComplete)
            {
                if (SelectedCompositePlayer?.ArenaPlayed is { } arenaPlayed)
                {
                    characterClass.IsAvailable = arenaPlayed.ArenaClasses.Any(c => c.ClassId == (int) characterClass.Class);
                    // Skips the default below, so the availability just computed is kept.
                    continue;
                }
            }

            characterClass.IsAvailable = true;
        }

        // The returned task is not awaited, so the filter refresh may finish after this method
        // returns.
        ControlUtil.RefreshView(CharacterBanCollectionViewSource, "RefreshClassPicks");
    }

    /// <summary>
    /// Read through LoginService.MyUser on every access. CmdRefreshCommand writes the value back to
    /// MyUser.
    /// </summary>
    public DraftInformation? CurrentInformation => LoginService?.MyUser?.DraftInformation;

    public DraftStatus? CurrentStatus => LoginService?.MyUser?.DraftStatus;

    /// <summary>
    /// Commands are created lazily on first access and then reused through the ??= backing field.
    /// </summary>
    public DelegateCommand<object> DemoteCaptainCommand => _demoteCaptainCommand ??= new DelegateCommand<object>(async (o) => await CmdDemoteCaptainCommand(o));

    /// <summary>
    /// Only a Guid parameter is acted on. The response is discarded.
    /// </summary>
    public async Task CmdDemoteCaptainCommand(object obj)
    {
        if (obj is Guid id)
        {
            using (var cl = LoginService.GetDefaultAuthClient())
            {
                if (CurrentInformation != null)
                {
                    _ = await HttpUtil.Request<DemoteCaptainResponse>(
                        cl,
                        new DemoteCaptain { DraftId = CurrentInformation.DraftId, CaptainId = id });
                }
            }
        }
    }

    /// <summary>
    /// CanExecute requires the user to be the lobby owner. ObservesProperty makes Prism re-query it
    /// when IsLobbyOwner raises a change.
    /// </summary>
    public DelegateCommand DestroyDraftCommand => _destroyDraftCommand ??= new DelegateCommand(
        executeMethod: async () => await CmdDestroyDraftCommand(),
        canExecuteMethod: () => LoginService.MyUser != null && LoginService.MyUser.IsLobbyOwner)
    .ObservesProperty(() => LoginService.MyUser.IsLobbyOwner);

    /// <summary>
    /// The getter has side effects. It detects the draft-complete and awaiting-captains transitions
    /// and calls OnDraftComplete or OnDraftStarting, so those hooks run only when a binding reads
    /// this property, for example after the notification raised in
    /// UserItemModelOnDraftStatusUpdated. The returned text follows this precedence: complete,
    /// awaiting captains, confirm start, coin matchup, team picks, then empty.
    /// </summary>
    public string DraftStatusText
    {
        get
        {
            var pick = CurrentStatus?.CurrentPick;
            var type = pick?.TurnType;

            if (CurrentStatus != null)
            {
                if (_wasComplete != CurrentStatus.IsDraftComplete)
                {
                    _wasComplete = CurrentStatus.IsDraftComplete;
                    OnDraftComplete();
                }

                if (CurrentStatus.IsDraftComplete)
                {
                    return "Draft Complete, Good Luck!";
                }
            }

            if (_wasAwaitingCaptains != IsPromoteDemoteCaptainButtonVisible)
            {
                _wasAwaitingCaptains = IsPromoteDemoteCaptainButtonVisible;
                if (IsPromoteDemoteCaptainButtonVisible)
                {
                    OnDraftStarting();
                }
            }

            if (IsPromoteDemoteCaptainButtonVisible)
            {
                // For example, 6 remaining players gives "6 players awaiting Captain(s)...".
                return $"{CurrentStatus?.RemainingPlayers?.Count ?? 0} players awaiting Captain(s)...";
            }

            if (IsStartDraftButtonVisible)
            {
                return "Confirm to begin Draft Picks...";
            }

            if (IsCoinVisible)
            {
                // The first captain is shown as red and the last as blue. Names come from
                // GroupService users, and a missing user leaves an empty name on that side of " vs
                // ".
                var redCaptain = CurrentStatus?.Captains?.FirstOrDefault();
                var red = GroupService.Instance.Users.FirstOrDefault(o => o.UserId is var userId && userId == redCaptain);

                var blueCaptain = CurrentStatus?.Captains?.LastOrDefault();
                var blue = GroupService.Instance.Users.FirstOrDefault(o => o.UserId is var userId && userId == blueCaptain);

                return red?.Name + " vs " + blue?.Name;
            }

            if (IsTeamsVisible)
            {
                var size = LoginService?.MyUser?.CurrentLobby?.LobbySettings?.TeamSize;
                // Counts Player-turn picks that still have no PlayerIdResult. For example,
                // TeamSize 4 with 5 unfilled player picks gives "4v4 (5/8)".
                var text = $"{size}v{size} ({CurrentStatus?.Picks?.Where(o => o.TurnType == ETurnType.Player && o.PlayerIdResult is null).Count()}/{(size * 2)})";
                // TeamIndex 0 reads as Red. Any other value, including a missing pick whose index
                // is null, reads as Blue.
                var team = CurrentStatus?.CurrentPick?.TeamIndex != 0 ? "Blue" : "Red";
                return $"{text} Players Remaining... {team} Team Pick";
            }

            return "";
        }
    }

    /// <summary>
    /// Computed as 30 minus RemainingTime. For example, 12.5 seconds remaining gives 17.5. The
    /// RemainingTime setter raises this name as well.
    /// </summary>
    public double ElapsedPickTime => 30 - RemainingTime;

    public DelegateCommand FormGroupsCommand => _formGroupsCommand ??= new DelegateCommand(
        executeMethod: async () => await CmdFormGroupsCommand(),
        canExecuteMethod: () => LoginService?.MyUser != null && LoginService.MyUser.IsLobbyOwner)
    .ObservesProperty(() => LoginService.MyUser.IsLobbyOwner);

    public HomeViewModel HomeViewModel
    {
        get => _homeViewModel;
        set
        {
            if (Equals(value, _homeViewModel)) return;
            _homeViewModel = value;
            OnPropertyChanged(nameof(HomeViewModel));
        }
    }

    /// <summary>
    /// True during a Ban turn. It is also true after the draft completes once a team player is
    /// selected, the same condition as IsSuggestCharacterPickVisible.
    /// </summary>
    public bool IsBanListVisible => CurrentStatus?.CurrentPick is { TurnType: ETurnType.Ban }
        || CurrentStatus?.IsDraftComplete == true && SelectedTeamPlayer != Guid.Empty;

    public bool IsCaptainBoxVisible => CurrentStatus?.CurrentPick?.TurnType == ETurnType.CaptainRollcall;

    public bool IsCoinVisible => CurrentStatus?.CurrentPick?.TurnType == ETurnType.Coin;

    /// <summary>
    /// Shown only on a Ban turn, and only to the lobby owner or to the captain whose index in
    /// Captains equals the current pick's TeamIndex.
    /// </summary>
    public bool IsConfirmBanButtonVisible
    {
        get
        {
            var showUi = CurrentStatus?.CurrentPick != null
                         && CurrentStatus?.CurrentPick?.TurnType == ETurnType.Ban;

            if (showUi)
            {
                showUi = LoginService.MyUser.IsLobbyOwner || LoginService.MyUser.UserId == CurrentStatus.Captains.ElementAtOrDefault(CurrentStatus.CurrentPick.TeamIndex);
            }

            return showUi;
        }
    }

    /// <summary>
    /// Uses the same owner-or-current-captain rule as the ban button, applied to Player and Realm
    /// turns.
    /// </summary>
    public bool IsConfirmPickButtonVisible
    {
        get
        {
            var showUi = CurrentStatus?.CurrentPick != null && (CurrentStatus?.CurrentPick?.TurnType == ETurnType.Player
                                              || CurrentStatus?.CurrentPick?.TurnType == ETurnType.Realm);

            if (showUi)
            {
                showUi = LoginService.MyUser.IsLobbyOwner || LoginService.MyUser.UserId == CurrentStatus.Captains.ElementAtOrDefault(CurrentStatus.CurrentPick.TeamIndex);
            }

            return showUi;
        }
    }

    public bool IsControlPanelVisible => true;

    public bool IsDraftControlsExpanded
    {
        get => _isDraftControlsExpanded;
        set
        {
            if (value == _isDraftControlsExpanded) return;
            _isDraftControlsExpanded = value;
            OnPropertyChanged(nameof(IsDraftControlsExpanded));
        }
    }

    /// <summary>
    /// When true, the filter hides classes whose IsAvailable is false, and only while the
    /// post-draft suggestion panel is visible. The refresh task is started and not awaited.
    /// </summary>
    public bool IsFilteringAvailable
    {
        get => _isFilteringAvailable;
        set
        {
            if (value == _isFilteringAvailable) return;
            _isFilteringAvailable = value;
            OnPropertyChanged(nameof(IsFilteringAvailable));
            CharacterBanCollectionViewSource?.RefreshView("IsFilteringAvailable").ConfigureAwait(false);
        }
    }

    /// <summary>
    /// When true, the filter hides banned classes, and only while the post-draft suggestion panel
    /// is visible.
    /// </summary>
    public bool IsFilteringBanned
    {
        get => _isFilteringBanned;
        set
        {
            if (value == _isFilteringBanned) return;
            _isFilteringBanned = value;
            OnPropertyChanged(nameof(IsFilteringBanned));
            CharacterBanCollectionViewSource?.RefreshView("IsFilteringBanned").ConfigureAwait(false);
        }
    }

    public bool IsPlayerConfirmButtonVisible => CurrentStatus?.CurrentPick?.TurnType == ETurnType.Player;

    public bool IsPlayerListVisible => CurrentStatus?.CurrentPick?.TurnType == ETurnType.Player
                                       || CurrentStatus?.CurrentPick?.TurnType == ETurnType.CaptainRollcall;

    /// <summary>
    /// During captain rollcall, this is true when the count of non-empty captains is anything but
    /// two. IsStartDraftButtonVisible covers exactly two, so during rollcall only one of the two
    /// can be true. A missing captain list counts as "not two".
    /// </summary>
    public bool IsPromoteDemoteCaptainButtonVisible => CurrentStatus?.CurrentPick is { TurnType: ETurnType.CaptainRollcall }
                                                       && CurrentStatus?.Captains?.Count(o => o != Guid.Empty) != 2;

    public bool IsRandomButtonVisible
    {
        get
        {
            var showUi = CurrentStatus?.CurrentPick?.TurnType == ETurnType.Player ||
                         CurrentStatus?.CurrentPick?.TurnType == ETurnType.Realm ||
                         CurrentStatus?.CurrentPick?.TurnType == ETurnType.Ban;

            if (showUi)
            {
                showUi = LoginService.MyUser.IsLobbyOwner || LoginService.MyUser.UserId == CurrentStatus.Captains.ElementAtOrDefault(CurrentStatus.CurrentPick.TeamIndex);
            }

            return showUi;
        }
    }

    public bool IsStartDraftButtonVisible => CurrentStatus?.CurrentPick is { TurnType: ETurnType.CaptainRollcall }
                                             && CurrentStatus?.Captains?.Count(o => o != Guid.Empty) == 2;

    /// <summary>
    /// Guard flag for the coin branches of CmdSubmitTurnCommand. It is also notified so the view
    /// can bind to it.
    /// </summary>
    public bool IsSubmittingCoin
    {
        get => _isSubmittingCoin;
        set
        {
            if (value == _isSubmittingCoin) return;
            _isSubmittingCoin = value;
            OnPropertyChanged(nameof(IsSubmittingCoin));
        }
    }

    /// <summary>
    /// Re-notifies the selection-derived properties on the UI thread. UpdateClassComposite and
    /// UpdatePlayerComposite call it after adding a cache entry, so SelectedCompositePlayer
    /// resolves to the new entry.
    /// </summary>
    public void UpdateSelected()
    {
        ThreadUtil.InvokeIfNecessary(() =>
        {
            OnPropertyChanged(nameof(SelectedPlayer));
            OnPropertyChanged(nameof(SelectedCompositePlayer));
            UpdateStatus();
            OnPropertyChanged(nameof(SelectedTeamPlayer));
        });
    }

    public bool IsSuggestCharacterPickVisible => CurrentStatus?.IsDraftComplete == true && SelectedTeamPlayer != Guid.Empty;

    /// <summary>
    /// The inverse of the confirm buttons for Ban and Player turns. It is shown only to users who
    /// are neither the lobby owner nor the captain of the team whose turn it is, so they can
    /// suggest instead of pick.
    /// </summary>
    public bool IsSuggestPickButtonVisible
    {
        get
        {
            var turn = CurrentStatus?.CurrentPick?.TurnType;
            var isPickTurn = CurrentStatus?.CurrentPick != null &&
                             turn is ETurnType.Ban or ETurnType.Player;
            return isPickTurn
                   && !LoginService.MyUser.IsLobbyOwner && LoginService.MyUser.UserId != CurrentStatus.Captains.ElementAtOrDefault(CurrentStatus.CurrentPick.TeamIndex);
        }
    }

    /// <summary>
    /// True once the draft is complete, or during Player and Ban turns. A missing status gives
    /// false.
    /// </summary>
    public bool IsTeamsVisible
    {
        get
        {
            {
                var turn = CurrentStatus?.CurrentPick?.TurnType;

                return CurrentStatus != null &&
                       (CurrentStatus.IsDraftComplete || turn is ETurnType.Player or ETurnType.Ban);
            }
        }
    }

    public DelegateCommand JoinCaptainCommand => _joinCaptainCommand ??= new DelegateCommand(async () => await CmdJoinCaptainCommand());

    public LoginService LoginService { get; }

    public MainControlViewModel MainControlViewModel => MainControlViewModel.CurrentMainControlViewModel;

    public DelegateCommand MoveLobbyCommand => _moveLobbyCommand ??= new DelegateCommand(
        executeMethod: async () => await CmdMoveLobbyCommand(),
        canExecuteMethod: () => LoginService.MyUser != null && LoginService.MyUser.IsLobbyOwner)
    .ObservesProperty(() => LoginService.MyUser.IsLobbyOwner);

    public DelegateCommand MoveVoiceTeamsCommand => _moveVoiceTeamsCommand ?? (_moveVoiceTeamsCommand = new DelegateCommand(
        executeMethod: async () => await CmdMoveVoiceTeamsCommand(),
        canExecuteMethod: () => LoginService.MyUser != null && LoginService.MyUser.IsLobbyOwner)
    .ObservesProperty(() => LoginService.MyUser.IsLobbyOwner));

    /// <summary>
    /// Excludes picks whose Turn is -1. Returns null when there is no status or pick list.
    /// </summary>
    public List<DraftPick> PickableTurns => CurrentStatus?.Picks?.Where(o => o.Turn != -1).ToList();

    public DelegateCommand<object> PromoteCaptainCommand => _promoteCaptainCommand ??= new DelegateCommand<object>(
        executeMethod: async (o) => await CmdPromoteCaptainCommand(o),
        canExecuteMethod: (o) => LoginService.MyUser != null && LoginService.MyUser.IsLobbyOwner)
    .ObservesProperty(() => LoginService.MyUser.IsLobbyOwner);

    public DelegateCommand RandomSubmitCommand => _randomSubmitCommand ??= new DelegateCommand(async () => await CmdRandomSubmitCommand());

    public ConcurrentDictionary<int, ClassCompositeItemModel> RecentClassHistoryConcurrentDictionary
    {
        get => _recentClassHistory;
        set
        {
            if (Equals(value, _recentClassHistory)) return;
            _recentClassHistory = value;
            OnPropertyChanged(nameof(RecentClassHistoryConcurrentDictionary));
        }
    }

    public ConcurrentDictionary<Guid, DraftPlayerCompositeItemModel> RecentMatchHistoryConcurrentDictionary
    {
        get => _recentMatchHistory;
        set
        {
            if (Equals(value, _recentMatchHistory)) return;
            _recentMatchHistory = value;
            OnPropertyChanged(nameof(RecentMatchHistoryConcurrentDictionary));
        }
    }

    /// <summary>
    /// Mirrors BlueTeamMembers, using captain index 0 and picks with TeamIndex 0.
    /// </summary>
    public ObservableCollection<Guid> RedTeamMembers
    {
        get
        {
            var capt = CurrentStatus?.Captains?.ElementAtOrDefault(0);
            var picks = CurrentStatus?.Picks?
                            .Where(o => o.PlayerIdResult.HasValue && o.TeamIndex == 0).Select(o => o.PlayerIdResult!.Value)
                        ?? new List<Guid>();
            var captains = capt != null && capt != Guid.Empty
                ? new[] { capt.Value }
                : Array.Empty<Guid>();
            return new ObservableCollection<Guid>(captains.Union(picks));
        }
    }

    public DelegateCommand RefreshCommand => _refreshCommand ??= new DelegateCommand(async () => await CmdRefreshCommand());

    /// <summary>
    /// Sorted by Name. Its Source is replaced with CurrentStatus.RemainingPlayers on each status
    /// update. HandleClickUniqueChat reads its view items as Guid values.
    /// </summary>
    public CollectionViewSource RemainingPlayersCollectionViewSource { get; set; }

    /// <summary>
    /// Set from UpdateTimeCallback. The setter also notifies ElapsedPickTime, which is derived from
    /// it.
    /// </summary>
    public double RemainingTime
    {
        get => _remainingTime;
        set
        {
            if (value.Equals(_remainingTime)) return;
            _remainingTime = value;
            OnPropertyChanged(nameof(RemainingTime));
            OnPropertyChanged(nameof(ElapsedPickTime));
        }
    }

    /// <summary>
    /// Additionally requires a status whose draft is not yet complete. It observes CurrentStatus,
    /// which UpdateStatus notifies.
    /// </summary>
    public DelegateCommand RestartDraftCommand => _restartDraftCommand ??= new DelegateCommand(
                executeMethod: async () => await CmdRestartDraftCommand(),
                canExecuteMethod: () => LoginService.MyUser != null && CurrentStatus != null && !CurrentStatus.IsDraftComplete && LoginService.MyUser.IsLobbyOwner)
            .ObservesProperty(() => CurrentStatus)
            .ObservesProperty(() => LoginService.MyUser.IsLobbyOwner);

    public ObservableCollection<int> GroupNumbers { get; set; } = new ObservableCollection<int>() {1, 2, 3, 4, 5, 6, 7, 8};

    public DelegateCommand<object> SaveSettingChangesCommand => _saveSettingChangesCommand ??= new DelegateCommand<object>(async (o) => await CmdSaveSettingChangesCommand(o));

    /// <summary>
    /// The parameter is not used. Saving is delegated to the LobbyFlyoutViewModel from the
    /// container, which is how the two toggle commands below persist their changes.
    /// </summary>
    public async Task CmdSaveSettingChangesCommand(object obj)
    {
        await App.UnityContainer.Resolve<LobbyFlyoutViewModel>().CmdSaveSettingChangesCommand();
    }

    /// <summary>
    /// Compared by reference, so selecting an equal but different instance still counts as a
    /// change. A non-null class loads data. After the draft completes, with a teammate selected, it
    /// reloads that player's data including class statistics. Otherwise it loads the class's ban
    /// information. Setting null only notifies.
    /// </summary>
    public ClassCompositeItemModel? SelectedClass
    {
        get => _selectedClass;
        set
        {
            if (ReferenceEquals(value, _selectedClass)) return;
            _selectedClass = value;
            OnPropertyChanged(nameof(SelectedClass));
            if (value != null)
            {
                if (IsSuggestCharacterPickVisible)
                {
                    // Fire-and-forget: the task is not awaited, and the setter returns
                    // immediately.
                    UpdatePlayerComposite(SelectedTeamPlayer, true).ConfigureAwait(false);
                }
                else
                {
                    UpdateClassComposite((int) value.Class).ConfigureAwait(false);
                }
            }
        }
    }

    /// <summary>
    /// Looks up the cache using SelectedTeamPlayer once the draft is complete, and SelectedPlayer
    /// before that. It is null until UpdatePlayerComposite has added an entry for that user.
    /// </summary>
    public DraftPlayerCompositeItemModel? SelectedCompositePlayer => RecentMatchHistoryConcurrentDictionary.TryGetValue(CurrentStatus?.IsDraftComplete == true ? SelectedTeamPlayer : SelectedPlayer, out var player) ? player : null;

    public ObservableCollection<LegacyScoreboardItemModel> DraftScoreboards { get; set; } = new ObservableCollection<LegacyScoreboardItemModel>();

    public LegacyScoreboardItemModel SelectedDraftScoreboard
    {
        get => _selectedDraftScoreboard;
        set
        {
            if (Equals(value, _selectedDraftScoreboard)) return;
            _selectedDraftScoreboard = value;
            OnPropertyChanged(nameof(SelectedDraftScoreboard));
        }
    }

    /// <summary>
    /// On the first selection of a user, no composite exists yet, so the class update gets a null
    /// nickname and skips its request. UpdatePlayerComposite then adds the entry and, without
    /// includeClass, calls UpdatePlayerCompositeClasses again with the user's nickname.
    /// </summary>
    public Guid SelectedPlayer
    {
        get => _selectedPlayer;
        set
        {
            if (value.Equals(_selectedPlayer)) return;
            _selectedPlayer = value;
            OnPropertyChanged(nameof(SelectedPlayer));
            OnPropertyChanged(nameof(SelectedCompositePlayer));
            UpdatePlayerCompositeClasses(SelectedCompositePlayer?.ResolvedUser?.ArenaNickname).ConfigureAwait(false);
            UpdatePlayerComposite(value).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Besides loading the player's data with class statistics, this calls UpdateButtonVisibility
    /// so the ban and suggestion panels and the class flags follow the new selection.
    /// </summary>
    public Guid SelectedTeamPlayer
    {
        get => _selectedTeamPlayer;
        set
        {
            if (Equals(value, _selectedTeamPlayer)) return;
            _selectedTeamPlayer = value;
            OnPropertyChanged(nameof(SelectedTeamPlayer));
            UpdateStatus();
            OnPropertyChanged(nameof(SelectedCompositePlayer));
            UpdatePlayerCompositeClasses(SelectedCompositePlayer?.ResolvedUser?.ArenaNickname).ConfigureAwait(false);
            UpdatePlayerComposite(value, true).ConfigureAwait(false);
            UpdateButtonVisibility();
        }
    }

    /// <summary>
    /// Re-notifies the status-derived members that bindings read directly.
    /// </summary>
    private void UpdateStatus()
    {
        OnPropertyChanged(nameof(CurrentStatus));
        OnPropertyChanged(nameof(PickableTurns));
    }

    /// <summary>
    /// Toggles one flag bit in the user's DraftRole, stores it locally before the request, and
    /// sends the whole new value. For example, current bits A|B with role B become A, and with role
    /// C become A|B|C. Any exception is swallowed.
    /// </summary>
    public async Task CmdSetRoleCommand(object obj)
    {
        try
        {
            if (obj is EDraftRole role)
            {
                using (var cl = LoginService.GetDefaultAuthClient())
                {

                    var newRole = LoginService.MyUser.DraftRole;
                    if (newRole.HasFlag(role))
                    {
                        newRole &= ~role;
                    }
                    else
                    {
                        newRole |= role;
                    }

                    LoginService.MyUser.DraftRole = newRole;
                    _ = await HttpUtil.Request<SetDraftRoleResponse>(
                        cl,
                        new SetDraftRole { Role = newRole });
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public DelegateCommand<object> SetRoleCommand => _setRoleCommand ??= new DelegateCommand<object>(async (o) => await CmdSetRoleCommand(o));

    /// <summary>
    /// Calls go through TaskThrottle.Throttle with a two-second window.
    /// </summary>
    public DelegateCommand ShareSuggestCommand =>
        _shareSuggestCommand ??= new DelegateCommand(async () => await TaskThrottle.Throttle(CmdShareSuggestCommand, TimeSpan.FromSeconds(2)));

    /// <summary>
    /// Builds a chat message with a DraftSuggestPick payload. Id holds the turn type number, or -1
    /// after completion. UniqueId holds a user, and Index holds a class id. HandleClickUniqueChat
    /// reads the same three fields to turn a clicked message back into a selection.
    /// </summary>
    public async Task CmdShareSuggestCommand()
    {
        try
        {
            // Defaults: empty text, the sender's own id and class 0. A Coin turn keeps all three.
            var arg = string.Empty;
            var userId = LoginService.MyUser.UserId;
            var classId = 0;
            var pick = CurrentStatus?.CurrentPick;
            switch (pick?.TurnType)
            {
                case ETurnType.Coin:
                {
                    break;
                }
                case ETurnType.Ban:
                {
                    // With no class selected there is nothing to suggest, so nothing is sent.
                    if (SelectedClass == null) return;
                    arg = $"SUGGESTS BAN [{SelectedClass?.Class}]";
                    if (SelectedClass != null)
                    {
                        classId = (int) SelectedClass.Class;
                    }
                    break;
                }
                case ETurnType.Player:
                {
                    // Suggesting yourself as a player is skipped.
                    if (Equals(SelectedCompositePlayer?.ResolvedUser, LoginService.MyUser)) return;
                    arg = $"SUGGESTS PLAYER [{SelectedCompositePlayer?.ResolvedUser?.Name ?? SelectedPlayer.ShortGuid()}]";
                    userId = SelectedCompositePlayer?.UserId ?? Guid.Empty;
                    break;
                }
                case ETurnType.Realm:
                {
                    arg = $"SUGGESTS REALM";
                    break;
                }
                case ETurnType.CaptainRollcall:
                {
                    arg = $"SUGGESTS CAPTAIN [{SelectedCompositePlayer?.ResolvedUser?.Name ?? SelectedPlayer.ShortGuid()}]";
                    userId = SelectedCompositePlayer?.UserId ?? Guid.Empty;
                    break;
                }
            }

            // With no current pick, the id falls back to the Coin value.
            var turnId = (int) (pick?.TurnType ?? ETurnType.Coin);
            // After the draft completes, this overrides whatever the turn switch produced. A
            // teammate and a class are both required, and Id -1 marks the message as a post-draft
            // class suggestion.
            if (CurrentStatus?.IsDraftComplete is true)
            {
                if (SelectedTeamPlayer == Guid.Empty || SelectedClass is null) return;

                arg = $"SUGGESTS [{SelectedCompositePlayer?.ResolvedUser?.Name ?? SelectedTeamPlayer.ShortGuid()}] PLAY [{SelectedClass.Class}]";
                turnId = -1;
                userId = SelectedTeamPlayer;
                classId = (int) SelectedClass.Class;
            }

            // Sent to the channel currently selected on the home view model.
            var homeViewModel = HomeViewModel.CurrentHomeViewModel;
            var selectedChannel = homeViewModel.SelectedChannel;
            var message = ChatService.GetChatMessage("", selectedChannel);
            var data = new UniqueChatObjectItemModel
            {
                DisplayName = arg,
                Action = EChatMessageAction.DraftSuggestPick,
                Id = turnId,
                UniqueId = userId,
                Index = classId
            };

            // ServiceStack's ConvertTo copies the matching properties into the wire type
            // ChatMessageObject.
            message.UniqueChatObject = data.ConvertTo<ChatMessageObject>();
            message.Message = arg;
            ChatService.SendMessage(message, selectedChannel);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Valid only on a Coin turn. It records the sender's own user id as the pick result and
    /// submits it.
    /// </summary>
    public async Task CmdSubmitCoinCommand()
    {
        if (CurrentStatus.CurrentPick.TurnType == ETurnType.Coin)
        {
            using (var cl = LoginService.GetDefaultAuthClient())
            {
                var pick = CurrentStatus.CurrentPick;
                pick.PlayerIdResult = LoginService.MyUser.UserId;
                if (CurrentInformation != null)
                {
                    await HttpUtil.Request<SubmitDraftTurnResponse>(cl, new SubmitDraftTurn
                    {
                        DraftId = CurrentInformation.DraftId,
                        DraftPick = pick
                    });
                }
            }
        }
    }

    public DelegateCommand StartDraftCommand => _startDraftCommand ??= new DelegateCommand(async () => await CmdStartDraftCommand());

    public DelegateCommand SubmitCoinCommand => _submitCoinCommand ??= new DelegateCommand(async () => await CmdSubmitCoinCommand());

    public DelegateCommand<object> SubmitTurnCommand => _submitTurnCommand ??= new DelegateCommand<object>(async (o) => await CmdSubmitTurnCommand(o));

    /// <summary>
    /// Executable only when an available class is selected and the user is known. The target must
    /// either be the user themself, or be in GroupService marked IsMyGroup while the user is their
    /// group leader. Prism re-queries this when SelectedTeamPlayer or SelectedClass raise a change.
    /// </summary>
    public DelegateCommand<object> SuggestCharacterPickCommand => _suggestCharacterPickCommand ??= new DelegateCommand<object>(
        executeMethod: async (o) =>
        {
            await CmdSuggestCharacterPickCommand(o);
        },
        canExecuteMethod: (o) =>
        {
            if (SelectedClass == null || !SelectedClass.IsAvailable) return false;
            if (LoginService.MyUser == null) return false;
            var user = LoginService.MyUser != null && GroupService.Instance.Users?.FirstOrDefault(u => u.UserId == SelectedTeamPlayer) is
            {
                IsMyGroup: true
            } guildUser && LoginService.MyUser.IsMyGroupLeader && guildUser.IsMyGroup;
            return SelectedTeamPlayer == LoginService.MyUser.UserId || user;
        })
    .ObservesProperty(() => SelectedTeamPlayer)
    .ObservesProperty(() => SelectedClass);

    /// <summary>
    /// Acts only for a selected team player in the user's own group. It records the suggestion on
    /// the server, then announces it through CmdShareSuggestCommand, which builds the post-draft
    /// "PLAY" message from SelectedClass.
    /// </summary>
    public async Task CmdSuggestCharacterPickCommand(object obj)
    {
        if (obj is ClassCompositeItemModel characterClass && SelectedTeamPlayer != Guid.Empty)
        {
            var user = GroupService.Instance.Users.FirstOrDefault(o => o.UserId == SelectedTeamPlayer);

            if (user?.IsMyGroup == true)
            {
                using (var cl = LoginService.Instance.GetDefaultAuthClient())
                {
                    _ = await HttpUtil.Request<SuggestedCharacterResponse>(cl, new SuggestGroupCharacter
                    {
                        UserId = SelectedTeamPlayer,
                        ClassId = (int) characterClass.Class
                    });

                    await CmdShareSuggestCommand();
                }
            }
        }
    }

    public DelegateCommand ToggleGroupDuringPickCommand => _toggleGroupDuringPickCommand ??= new DelegateCommand(async () => await CmdToggleGroupDuringPickCommand());

    /// <summary>
    /// Owner-only. It flips the lobby setting locally, then saves the lobby settings through the
    /// flyout view model.
    /// </summary>
    public async Task CmdToggleGroupDuringPickCommand()
    {
        if (LoginService.MyUser.IsLobbyOwner)
        {
            LoginService.MyUser.CurrentLobby.LobbySettings.IsCreateGroupDuringPicks = !LoginService.MyUser.CurrentLobby.LobbySettings.IsCreateGroupDuringPicks;
            await CmdSaveSettingChangesCommand(null);
        }
    }

    public DelegateCommand TogglePreventCaptainCommand => _togglePreventCaptainCommand ??= new DelegateCommand(async () => await CmdTogglePreventCaptainCommand());

    /// <summary>
    /// Owner-only. It follows the same flip-then-save pattern as the group toggle.
    /// </summary>
    public async Task CmdTogglePreventCaptainCommand()
    {
        if (LoginService.MyUser.IsLobbyOwner)
        {
            LoginService.MyUser.CurrentLobby.LobbySettings.IsPreventCaptainsEnabled = !LoginService.MyUser.CurrentLobby.LobbySettings.IsPreventCaptainsEnabled;
            await CmdSaveSettingChangesCommand(null);
        }
    }

    public DraftView View { get; set; }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Builds one class model for each EAvalonValidClassBans value. The class view is grouped by
    /// Realm and sorted by Realm, then ClassString, and the remaining-players view is sorted by
    /// Name. The constructor then starts listening for live draft status through a static event.
    /// </summary>
    public DraftViewModel(ChatService chatService, ApplicationCommands applicationCommands, LoginService loginService)
    {
        ChatService = chatService;
        ApplicationCommands = applicationCommands;
        LoginService = loginService;

        var classValues = System.Enum.GetValues(typeof(EAvalonValidClassBans))
            .OfType<EAvalonValidClassBans>()
            .Select(o => new ClassCompositeItemModel {Class = o})
            .OrderBy(model => model.Realm).ThenBy(o => o.ToString()).ToList();
        CharacterClasses.AddRange(classValues);

        CharacterBanCollectionViewSource = new CollectionViewSource {Source = CharacterClasses};
        CharacterBanCollectionViewSource.GroupDescriptions.Add(new PropertyGroupDescription("Realm"));
        CharacterBanCollectionViewSource.SortDescriptions.Add(new SortDescription("Realm", ListSortDirection.Ascending));
        CharacterBanCollectionViewSource.SortDescriptions.Add(new SortDescription("ClassString", ListSortDirection.Ascending));
        CharacterBanCollectionViewSource.Filter += CharacterBanCollectionViewSourceOnFilter;

        RemainingPlayersCollectionViewSource = new CollectionViewSource();
        RemainingPlayersCollectionViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

        // Ticks every 300 ms on the dispatcher of the thread running the constructor.
        CountdownTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(300), DispatcherPriority.Normal, UpdateTimeCallback,
            Dispatcher.CurrentDispatcher);

        HomeViewModel = HomeViewModel.CurrentHomeViewModel;

        UserItemModel.DraftStatusUpdated += UserItemModelOnDraftStatusUpdated;
    }

    /// <summary>
    /// Reads fresh state through CurrentStatus and notifies each visibility flag, team list and the
    /// status text. The status text notification causes bindings to re-run the DraftStatusText
    /// getter and its transition hooks.
    /// </summary>
    private void UserItemModelOnDraftStatusUpdated(DraftStatus? obj)
    {
        UpdateStatus();
        OnPropertyChanged(nameof(IsCaptainBoxVisible));
        OnPropertyChanged(nameof(BlueTeamMembers));
        OnPropertyChanged(nameof(RedTeamMembers));
        OnPropertyChanged(nameof(IsConfirmPickButtonVisible));
        OnPropertyChanged(nameof(IsConfirmBanButtonVisible));
        OnPropertyChanged(nameof(IsSuggestPickButtonVisible));
        OnPropertyChanged(nameof(IsRandomButtonVisible));
        OnPropertyChanged(nameof(IsPlayerListVisible));
        OnPropertyChanged(nameof(IsPlayerConfirmButtonVisible));
        OnPropertyChanged(nameof(IsCoinVisible));
        OnPropertyChanged(nameof(IsControlPanelVisible));
        OnPropertyChanged(nameof(IsStartDraftButtonVisible));
        OnPropertyChanged(nameof(IsPromoteDemoteCaptainButtonVisible));
        OnPropertyChanged(nameof(IsBanListVisible));
        OnPropertyChanged(nameof(IsSuggestCharacterPickVisible));
        OnPropertyChanged(nameof(IsTeamsVisible));
        OnPropertyChanged(nameof(DraftStatusText));

        // When the new status has no remaining-players list, the previous source is kept.
        if (CurrentStatus?.RemainingPlayers != null)
        {
            RemainingPlayersCollectionViewSource.Source = CurrentStatus.RemainingPlayers;
        }

        ControlUtil.RefreshView(RemainingPlayersCollectionViewSource, "UserItemModelOnDraftStatusUpdated");
    }

    /// <summary>
    /// With no status, every item is accepted. Otherwise text matching is a case-insensitive
    /// substring test on ClassString. While the post-draft suggestion panel is visible, the
    /// availability and banned toggles then hide further classes. For example, a class that matches
    /// the text but is banned is hidden only when IsFilteringBanned is on.
    /// </summary>
    private void CharacterBanCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        var accepted = true;
        if (CurrentStatus != null)
        {
            if (e.Item is ClassCompositeItemModel classItem)
            {
                if (!string.IsNullOrWhiteSpace(BanFilterText))
                {
                    accepted = classItem.ClassString.ToLower().Contains(BanFilterText.ToLower());
                }

                if (accepted && IsSuggestCharacterPickVisible)
                {
                    accepted = !IsFilteringAvailable || classItem.IsAvailable;
                    if (accepted && IsFilteringBanned && classItem.IsBanned) accepted = false;
                }

                e.Accepted = accepted;
            }
        }
    }

    /// <summary>
    /// Seconds until the current pick expires, clamped at 0. When the pick has no expiry,
    /// RemainingTime keeps its last value.
    /// </summary>
    private void UpdateTimeCallback(object? sender, EventArgs e)
    {
        if (CurrentStatus?.CurrentPick?.Expires is { })
        {
            RemainingTime = Math.Max(0,
                (CurrentStatus.CurrentPick.Expires.Value - DateTimeOffset.UtcNow).TotalSeconds);
        }
    }

    /// <summary>
    /// The request is sent only if the user confirms the dialog. The draft id comes from
    /// MyUser.DraftId, and an empty Guid is used when there is no user.
    /// </summary>
    public async Task CmdDestroyDraftCommand()
    {
        await ApplicationCommands.OpenDialog(
            new DialogMessageItemModel
            {
                Header = "Destroy Draft",
                Message =
                    "Are you sure you want to 'Destroy' the draft?\nThis cannot be undone.",
                AffirmAction = async () =>
                {
                    using var cl = LoginService.GetDefaultAuthClient();
                    await HttpUtil.Request<DestroyDraftResponse>(
                        cl,
                        new DestroyDraft {DraftId = LoginService.MyUser?.DraftId ?? Guid.Empty});
                }
            });
    }

    /// <summary>
    /// Sends the same request type as CmdMoveLobbyCommand, with MoveType Teams instead of Lobby.
    /// </summary>
    public async Task CmdMoveVoiceTeamsCommand()
    {
        using var cl = LoginService.GetDefaultAuthClient();

        if (CurrentInformation != null)
        {
            await HttpUtil.Request<MoveVoiceDraftPlayersResponse>(
                cl,
                new MoveVoiceDraftPlayers {DraftId = CurrentInformation.DraftId, MoveType = EDraftMove.Teams});
        }
    }

    public async Task CmdMoveLobbyCommand()
    {
        using var cl = LoginService.GetDefaultAuthClient();

        if (CurrentInformation != null)
        {
            await HttpUtil.Request<MoveVoiceDraftPlayersResponse>(
                cl,
                new MoveVoiceDraftPlayers {DraftId = CurrentInformation.DraftId, MoveType = EDraftMove.Lobby});
        }
    }

    public async Task CmdFormGroupsCommand()
    {
        using var cl = LoginService.GetDefaultAuthClient();

        if (CurrentInformation != null)
        {
            await HttpUtil.Request<FormDraftGroupsResponse>(
                cl,
                new FormDraftGroups {DraftId = CurrentInformation.DraftId});
        }
    }

    /// <summary>
    /// Sends the restart only after confirmation, and only when draft information exists.
    /// </summary>
    public async Task CmdRestartDraftCommand()
    {
        await ApplicationCommands.OpenDialog(
            new DialogMessageItemModel
            {
                Header = "Restart Draft",
                Message = "Are you sure you want to restart the draft?\nThis cannot be undone.",
                AffirmAction = async () =>
                {
                    using var cl = LoginService.GetDefaultAuthClient();
                    if (CurrentInformation != null)
                    {
                        await HttpUtil.Request<RestartDraftResponse>(
                            cl,
                            new RestartDraft {DraftId = CurrentInformation.DraftId});
                    }
                }
            });
    }

    /// <summary>
    /// Sends the same request as PromoteCaptain, with the user's own id as the captain.
    /// </summary>
    public async Task CmdJoinCaptainCommand()
    {
        using var cl = LoginService.GetDefaultAuthClient();

        if (CurrentInformation != null)
        {
            await HttpUtil.Request<PromoteCaptainResponse>(
                cl,
                new PromoteCaptain {DraftId = CurrentInformation.DraftId, CaptainId = LoginService.MyUser.UserId});
        }
    }

    /// <summary>
    /// Submits the rollcall pick with the user's own id as the result. IsStartDraftButtonVisible
    /// shows this action once exactly two captains are set.
    /// </summary>
    public async Task CmdStartDraftCommand()
    {
        using var cl = LoginService.GetDefaultAuthClient();

        var pick = CurrentStatus.CurrentPick;
        pick.PlayerIdResult = LoginService.MyUser.UserId;

        await HttpUtil.Request<SubmitDraftTurnResponse>(cl, new SubmitDraftTurn
        {
            DraftId = CurrentInformation.DraftId,
            DraftPick = pick
        });
    }

    public async Task CmdPromoteCaptainCommand(object obj)
    {
        if (obj is Guid id)
        {
            using (var cl = LoginService.GetDefaultAuthClient())
            {
                if (CurrentInformation != null)
                {
                    _ = await HttpUtil.Request<PromoteCaptainResponse>(
                        cl,
                        new PromoteCaptain {DraftId = CurrentInformation.DraftId, CaptainId = id});
                }
            }
        }
    }

    /// <summary>
    /// Sends only the current turn number, not a chosen class or player.
    /// </summary>
    public async Task CmdRandomSubmitCommand()
    {
        using var cl = LoginService.GetDefaultAuthClient();

        if (CurrentStatus?.CurrentPick != null && CurrentInformation != null)
        {
            await HttpUtil.Request<RandomDraftPickResponse>(cl, new RandomDraftPick
            {
                DraftId = CurrentInformation.DraftId,
                Turn = CurrentStatus.CurrentPick.Turn
            });
        }
    }

    private void OnDraftStarting()
    {
        ClearMembers();
    }

    /// <summary>
    /// Each setter runs its own side effects. An empty Guid makes UpdatePlayerComposite return at
    /// once, and a null class loads nothing.
    /// </summary>
    private void ClearMembers()
    {
        SelectedTeamPlayer = Guid.Empty;
        SelectedClass = null;
        SelectedPlayer = Guid.Empty;
    }

    /// <summary>
    /// Selects the user as their own team player, which opens the post-draft class panel for them,
    /// then loads scoreboards without awaiting the task.
    /// </summary>
    private void OnDraftComplete()
    {
        SelectedTeamPlayer = LoginService.MyUser.UserId;

        RefreshScoreboards().ConfigureAwait(false);
    }

    /// <summary>
    /// Fetches this draft's scoreboards on a background task and rebuilds DraftScoreboards on the
    /// dispatcher. Only the user's own entries are kept, ordered by creation and labelled Game 1,
    /// Game 2 and so on. Dummy entries pad the list up to the numeric value of TournamentMode. For
    /// example, a value of 3 with one real scoreboard gives one real game and two dummies.
    /// Exceptions are logged at Info level.
    /// </summary>
    public async Task RefreshScoreboards()
    {
#pragma warning disable CS4014
        try
        {
            await Task.Run(async () =>
            {
                using var cl = LoginService.GetDefaultWebAuthClient();
                if (CurrentInformation is { } && LoginService.MyUser.CurrentLobby.LobbySettings is { } lobbySettings)
                {
                    var resp = await HttpUtil.Request<GetScoreboardByDraftIdResponse>(cl,
                        new GetScoreboardByDraftId
                        {
                            DraftId = CurrentInformation.DraftId
                        });
                    // The enum's numeric value is used as the number of game slots.
                    var lobbyType = (int) lobbySettings.TournamentMode;
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        DraftScoreboards.Clear();

                        var idx = 1;
                        // arrange scoreboards by date, filter to my user then convert them to item models

                        var resultScoreboards = resp?.Scoardboards?.OrderBy(o => o.Created_At)
                            .Where(o => o?.PlayerName == LoginService?.MyUser?.ArenaNickname).ToList();

                        // add all the scores to our collection, incrementing our count as we go
                        if (resultScoreboards != null)
                        {
                            foreach (var score in resultScoreboards)
                            {
                                var item = score.ConvertTo<LegacyScoreboardItemModel>();
                                item.GameName = $"Game {idx}";
                                idx++;
                                DraftScoreboards.Add(item);
                            }
                        }


                        // No padding is added when real scoreboards already fill or exceed the
                        // slot count.
                        if (DraftScoreboards.Count < lobbyType)
                        {
                            for (var i = DraftScoreboards.Count; i < lobbyType; i++)
                            {
                                var item = new LegacyScoreboardItemModel();
                                item.GameName = $"Game {idx}";
                                item.IsDummy = true;
                                idx++;
                                DraftScoreboards.Add(item);
                            }
                        }

                        // we prefer not to pop the results part, but if we have results we will use that
                        var latest = DraftScoreboards.OrderByDescending(o => o.Created_At).FirstOrDefault(o => !o.IsDummy);
                        // If only dummies exist, the previous selection is left as it was.
                        if (latest != null)
                        {
                            SelectedDraftScoreboard = latest;
                        }
                    });
                }
            });
        }
        catch (Exception e)
        {
            _log?.Info(e);
        }
#pragma warning restore CS4014
    }

    /// <summary>
    /// Refreshes draft data without awaiting it and re-fetches the current home view model, raising
    /// its change notification explicitly.
    /// </summary>
    public void OnVisible()
    {
        CmdRefreshCommand().ConfigureAwait(false);
        HomeViewModel = HomeViewModel.CurrentHomeViewModel;
        OnPropertyChanged(nameof(HomeViewModel));
    }

    /// <summary>
    /// Uses the same ownership test that RefreshScoreboards applies inline: player name equals the
    /// user's arena nickname.
    /// </summary>
    private bool IsMyScoreboard(LegacyScoardboard? o)
    {
        return o?.PlayerName == LoginService?.MyUser?.ArenaNickname;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Writes both the information and the status back to MyUser on the UI thread; a null response
    /// clears both. It then raises the change notifications. Failures are logged as warnings.
    /// </summary>
    public async Task CmdRefreshCommand()
    {
        try
        {
            using var cl = LoginService.GetDefaultAuthClient();
            var resp = await HttpUtil.Request<GetDraftInformationResponse>(
                cl,
                new GetDraftInformation {DraftId = LoginService.MyUser?.DraftId ?? Guid.Empty});

            ThreadUtil.InvokeIfNecessary(() =>
            {
                if (LoginService.MyUser != null)
                {
                    LoginService.MyUser.DraftInformation = resp?.DraftInformation;
                    LoginService.MyUser.DraftStatus = resp?.DraftStatus;
                }

                UpdateStatus();
                OnPropertyChanged(nameof(CurrentInformation));
                UpdateButtonVisibility();
            });
        }
        catch (Exception e)
        {
            _log?.Warn(e);
        }
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Generic setter helper. It returns false and raises nothing when the value is equal under the
    /// default comparer.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    /// Ids of zero or less return immediately. The currently selected class model is cached under
    /// the id and marked IsLoading while its ban information is fetched. Scoreboards are mapped on
    /// the dispatcher, ArenaPlayed is set when a response exists, and finally the loading flag is
    /// cleared and visibility refreshed.
    /// </summary>
    public async Task UpdateClassComposite(int classId)
    {
        try
        {
            if (classId <= 0) return;

            await Task.Run(async () =>
            {
                var classModel = SelectedClass;

                RecentClassHistoryConcurrentDictionary.TryAdd(classId, classModel);

                UpdateSelected();

                classModel.IsLoading = true;
                ObservableCollection<LegacyScoreboardItemModel> models = new();
                try
                {
                    using var webCl = LoginService.Instance.GetDefaultWebAuthClient();

                    var resp = await HttpUtil.Request<GetBanInformationResponse>(
                        webCl,
                        new GetBanInformation
                        {
                            ClassId = classId
                        });

                    // Mapping runs only when an application dispatcher exists. Otherwise the class
                    // receives an empty scoreboard collection.
                    if (Application.Current?.Dispatcher is { })
                    {
                        await Application.Current.Dispatcher.Invoke(async () =>
                        {
                            models.AddRange(resp?.Scoardboards?.Select(o => o.ConvertTo<LegacyScoreboardItemModel>())
                                            ?? Array.Empty<LegacyScoreboardItemModel>());
                        });
                    }

                    if (resp != null)
                    {
                        classModel.ArenaPlayed = resp.ArenaPlayedInformation;
                    }

                    classModel.Scoreboards = models;
                }
                finally
                {
                    // Runs even when the request throws, so the loading indicator is always
                    // cleared. The exception still reaches the outer catch.
                    classModel.IsLoading = false;
                    UpdateButtonVisibility();
                }
            });
        }
        catch (Exception e)
        {
            _log?.Warn(e);
        }
    }

    /// <summary>
    /// An empty Guid returns immediately. A composite holding only the UserId is cached, and
    /// UpdateSelected makes SelectedCompositePlayer resolve to it. With includeClass, class
    /// statistics are fetched with a 250-result limit and written directly. Otherwise the work is
    /// delegated to UpdatePlayerCompositeClasses.
    /// </summary>
    public async Task UpdatePlayerComposite(Guid guid, bool includeClass = false)
    {
        try
        {
            if (guid == Guid.Empty) return;

            _suggestedClassCts?.Cancel();

            _suggestedClassCts = new CancellationTokenSource();
            var cts = _suggestedClassCts;

            await Task.Run(async () =>
            {
                var arenaPlayerModel = GroupService.Instance.Users.FirstOrDefault(o => o.UserId == guid);

                RecentMatchHistoryConcurrentDictionary.TryAdd(guid, new DraftPlayerCompositeItemModel { UserId = guid });

                UpdateSelected();

                using var webCl = LoginService.Instance.GetDefaultWebAuthClient();

                var classResponse = includeClass ? await HttpUtil.Request<GetClassInformationResponse>(
                    webCl,
                    new GetClassInformation
                    {
                        ArenaNickname = arenaPlayerModel.ArenaNickname,
                        ResultLimit = 250,
                        ClassId = null,
                    }) : null;

                // Without includeClass no request was made above, and UpdatePlayerCompositeClasses
                // sends its own request.
                if (!includeClass)
                {
                    await UpdatePlayerCompositeClasses(arenaPlayerModel?.ArenaNickname);
                }
                else if (SelectedCompositePlayer is { } comp)
                {
                    // Writes to whichever composite is selected when the response arrives, ordered
                    // by TotalGames descending. A missing response gives an empty list.
                    comp.ClassPlayedData = new(classResponse?.ArenaPlayedInformation?.ArenaClasses?
                            .ConvertTo<List<ArenaClassInformationItemModel>>()?
                            .OrderByDescending(o => o.TotalGames)
                            .ToList() ?? new List<ArenaClassInformationItemModel>());
                }
            });
        }
        catch (Exception e)
        {
            _log?.Warn(e);
        }
    }

    /// <summary>
    /// The inverse of CmdShareSuggestCommand. When the message's Id matches the current turn type,
    /// Ban selects the class whose value equals Index, while Player and CaptainRollcall select
    /// UniqueId if that player is still listed. Id -1 after draft completion selects the teammate
    /// and the suggested class. Messages for other turns are ignored.
    /// </summary>
    public void HandleClickUniqueChat(ChatMessageObject uniqueMessage)
    {
        try
        {
            var turnType = (ETurnType) uniqueMessage.Id;
            if (CurrentStatus?.CurrentPick != null && CurrentStatus.CurrentPick.TurnType == turnType)
            {
                switch (turnType)
                {
                    case ETurnType.Coin:
                        break;
                    case ETurnType.Ban:
                        // Searches the filtered view, so a class hidden by the current search or
                        // toggles is not selected.
                        var getBanClass = CharacterBanCollectionViewSource.View
                            .OfType<ClassCompositeItemModel>()
                            .FirstOrDefault(o => (int) o.Class == uniqueMessage.Index);
                        if (getBanClass != null) SelectedClass = getBanClass;
                        break;
                    case ETurnType.Player:
                        var getGuid = RemainingPlayersCollectionViewSource.View
                            .OfType<Guid>()
                            .FirstOrDefault(g => g == uniqueMessage.UniqueId);
                        // FirstOrDefault returns Guid.Empty when the player is not in the view, so
                        // absent players are not selected.
                        if (getGuid != Guid.Empty) SelectedPlayer = uniqueMessage.UniqueId;
                        break;
                    case ETurnType.Realm:
                        break;
                    case ETurnType.CaptainRollcall:
                        var selectedPlayerGuid = RemainingPlayersCollectionViewSource.View
                            .OfType<Guid>()
                            .FirstOrDefault(g => g == uniqueMessage.UniqueId);
                        if (selectedPlayerGuid != Guid.Empty) SelectedPlayer = uniqueMessage.UniqueId;
                        break;
                }
            }
            else if (CurrentStatus is {} && uniqueMessage.Id == -1 && CurrentStatus.IsDraftComplete)
            {
                // The team player is set before the class, so the SelectedClass setter sees the
                // suggestion panel as visible and loads that player's data.
                SelectedTeamPlayer = uniqueMessage.UniqueId;

                var getBanClass = CharacterBanCollectionViewSource.View
                    .OfType<ClassCompositeItemModel>()
                    .FirstOrDefault(o => (int) o.Class == uniqueMessage.Index);
                if (getBanClass is { }) SelectedClass = getBanClass;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Fetches class statistics for a nickname using the Medium limit of 250 results. A blank
    /// nickname skips the request. The selected composite then receives an empty list, and
    /// exceptions are swallowed.
    /// </summary>
    public async Task UpdatePlayerCompositeClasses(string arenaNickname)
    {
        try
        {
            using var webCl = LoginService.GetDefaultWebAuthClient();
            {
                var limit = ArenaClassLimit.Medium;
                // Low maps to 25 and Small to 100. Medium maps to 250, Max sends a null limit, and
                // any other value maps to 0.
                int? resultLimit = limit switch
                {
                    ArenaClassLimit.Low => 25,
                    ArenaClassLimit.Small => 100,
                    ArenaClassLimit.Medium => 250,
                    ArenaClassLimit.Max => null,
                    _ => 0
                };

                var classResponse = new GetClassInformationResponse();
                if (!string.IsNullOrWhiteSpace(arenaNickname))
                {
                    classResponse = await HttpUtil.Request<GetClassInformationResponse>(
                        webCl,
                        new GetClassInformation
                        {
                            ArenaNickname = arenaNickname,
                            ResultLimit = resultLimit,
                            ClassId = null,
                        });
                }

                // Assigned to the composite selected when the response arrives, with the
                // most-played classes first.
                if (SelectedCompositePlayer is { } comp)
                {
                    comp.ClassPlayedData = new(classResponse?.ArenaPlayedInformation?.ArenaClasses?
                              .ConvertTo<List<ArenaClassInformationItemModel>>()?
                              .OrderByDescending(o => o.TotalGames)
                              .ToList() ?? []);
                }
            }
        }
        catch (Exception)
        {
        }
    }
}

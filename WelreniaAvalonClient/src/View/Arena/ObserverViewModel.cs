/*
 * Drives an arena observer overlay. It keeps two live team lists, RedGroup for team 0 and
 * BlueGroup for team 1, and a grid of per-player statistics, and it can move its view into a
 * popout window. Status events from SubscriptionService either merge a single player update
 * through HandleStatusUpdate or trigger CmdRefreshStatusesCommand, which fetches every player over
 * HTTP and rebuilds both teams and all statistic rows. Statistic events then fill those rows in
 * place. A 1.2 second dispatcher timer re-enables abilities whose disable time has passed, and
 * test mode adds random data. Dispose must run to unhook the service, settings and GroupService
 * events and to stop both timers.
 */
using System;
using System.Windows;
using RalvoZa.Controllers;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Util;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Game;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.View.Observe;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.Web;
using RalvoZa.Controllers.Group;
using log4net;
using MahApps.Metro.Controls;
using Prism.Commands;
using Application = System.Windows.Application;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace Welrenia.Avalon.Client.View.Arena
{
    public class ObserverViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Panel inside the parent GameView that hosts the view when it is not popped out. It is
        /// looked up once by UpdatePopout and used again to put the view back when the popout
        /// window closes.
        /// </summary>
        private Grid _gameViewGrid;
        /// <summary>
        /// Hides the scoreboard 30 seconds after it was last shown. It is restarted on every
        /// hidden-to-visible change of IsScoreboardVisible and only stopped again by Dispose.
        /// </summary>
        public DispatcherTimer _scoreboardVisibleTimer;
        /// <summary>
        /// Created started in the constructor and ticks every 1200 ms on the constructing thread's
        /// dispatcher, running UpdateCallback.
        /// </summary>
        private DispatcherTimer _updateTimer;
        /// <summary>
        /// Every value of the enum, cached once. A refresh creates one statistic row per player for
        /// each value. For example, with three players per team, each enum value adds six rows.
        /// </summary>
        private readonly List<EVisibleArenaStatistics> _visibleArenaStatistics = 
            System.Enum.GetValues(typeof(EVisibleArenaStatistics)).OfType<EVisibleArenaStatistics>().ToList();
        private ObserverView _view;
        /// <summary>
        /// Popout window that currently hosts the view, or null when the view sits in the game
        /// grid. It is reset to null on close because a closed WPF window cannot be shown again.
        /// </summary>
        private ObserverPopoutWindow _win;
        public ApplicationCommands ApplicationCommands { get; }
        private ArenaStatisticListModel _arenaStatisticListModel;

        public ArenaStatisticListModel ArenaStatisticListModel
        {
            get => _arenaStatisticListModel;
            set
            {
                // Skipping equal values avoids raising PropertyChanged for bindings that have
                // nothing new to read.
                if (Equals(value, _arenaStatisticListModel))
                {
                    return;
                }

                _arenaStatisticListModel = value;
                OnPropertyChanged(nameof(ArenaStatisticListModel));
            }
        }
        /// <summary>
        /// Players whose TeamId is 1. HandleStatusUpdate adds to it, and a refresh clears and
        /// rebuilds it.
        /// </summary>
        public ObservableCollection<ObserverUserItemModel> BlueGroup { get; set; } = new ObservableCollection<ObserverUserItemModel>();
        private List<EAvalonValidClassBans> _classEnums;
        /// <summary>
        /// Built from the enum on first read, then reused. Test mode picks random classes from it.
        /// </summary>
        public List<EAvalonValidClassBans> ClassEnums => _classEnums ?? (_classEnums = System.Enum.GetValues(typeof(EAvalonValidClassBans)).OfType<EAvalonValidClassBans>().ToList());
        public GameService GameService { get; }
        private int _playerGroupWidth = 200;

        private bool _isBlueTeamVisible;

        public bool IsBlueTeamVisible
        {
            get => _isBlueTeamVisible;
            set
            {
                if (value == _isBlueTeamVisible)
                {
                    return;
                }

                _isBlueTeamVisible = value;
                OnPropertyChanged(nameof(IsBlueTeamVisible));
            }
        }

        private bool _isLoadingOverlay;

        public bool IsLoadingOverlay
        {
            get => _isLoadingOverlay;
            set
            {
                if (value == _isLoadingOverlay)
                {
                    return;
                }

                _isLoadingOverlay = value;
                OnPropertyChanged(nameof(IsLoadingOverlay));
            }
        }

        /// <summary>
        /// Delegates to the statistics list model. It reads false while that model is null. The
        /// setter has no equality check, so it raises PropertyChanged on every assignment.
        /// </summary>
        public bool IsOrderByTeam
        {
            get => ArenaStatisticListModel?.IsOrderByTeam ?? false;
            set
            {
                if (this.ArenaStatisticListModel != null)
                {
                    this.ArenaStatisticListModel.IsOrderByTeam = value;
                }
                OnPropertyChanged(nameof(IsOrderByTeam));
            }
        }

        private bool _isRedTeamVisible;

        public bool IsRedTeamVisible
        {
            get => _isRedTeamVisible;
            set
            {
                if (value == _isRedTeamVisible)
                {
                    return;
                }

                _isRedTeamVisible = value;
                OnPropertyChanged(nameof(IsRedTeamVisible));
            }
        }

        private bool _isScoreboardVisible;

        public  bool IsScoreboardVisible
        {
            get => _isScoreboardVisible;
            set
            {
                // SetField returns true only when the value really changed. Stop followed by Start
                // makes the 30 second hide countdown begin again from this moment instead of
                // continuing an older countdown.
                if( SetField(ref _isScoreboardVisible, value) )
                {
                    if( value )
                    {
                        _scoreboardVisibleTimer.Stop( );
                        _scoreboardVisibleTimer.Start( );
                    }
                }
            }
        }
        private bool _isStatisticsExpanded;

        public bool IsStatisticsExpanded
        {
            get => _isStatisticsExpanded;
            set
            {
                if (value == _isStatisticsExpanded)
                {
                    return;
                }

                _isStatisticsExpanded = value;
                OnPropertyChanged(nameof(IsStatisticsExpanded));
                // The subscribe request is started but not awaited, so the setter returns at once.
                // Collapsing sends nothing, because HandleStatisticsChanged only acts while
                // expanded.
                HandleStatisticsChanged().ConfigureAwait(false);
            }
        }

        private bool _isTestMode;

        public bool IsTestMode
        {
            get => _isTestMode;
            set
            {
                if (value == _isTestMode)
                {
                    return;
                }

                _isTestMode = value;
                // Test data is generated before bindings hear about the change. Expanding
                // statistics then follows the test flag, which may send a subscribe request if the
                // user has an arena id.
                HandleTestMode(value);
                OnPropertyChanged(nameof(IsTestMode));
                IsStatisticsExpanded = value;
            }
        }
        private DelegateCommand _loadScoreboardCommand;
        /// <summary>
        /// Created on first access and reused after that. The async lambda lets the button start
        /// the HTTP scoreboard load without blocking.
        /// </summary>
        public DelegateCommand LoadScoreboardCommand => _loadScoreboardCommand ?? (_loadScoreboardCommand = new DelegateCommand(async () =>
        {
            await LoadScoreboardCommandAsync();
        }));

        public LoginService LoginService { get; }
        private DelegateCommand _refreshStatusesCommand;
        public DelegateCommand RefreshStatusesCommand => _refreshStatusesCommand ?? (_refreshStatusesCommand = new DelegateCommand(async () =>
        {
            await CmdRefreshStatusesCommand();
        }));
        public RuntimeSettings RuntimeSettings { get; }

        private EVisibleArenaStatistics _selectedStatistics;

        public EVisibleArenaStatistics SelectedStatistics
        {
            get => _selectedStatistics;
            set
            {
                if (value == _selectedStatistics)
                {
                    return;
                }

                _selectedStatistics = value;
                OnPropertyChanged(nameof(SelectedStatistics));
                // The view source is refreshed so that its filter and sort see the new statistic.
                // Percentages are then recomputed for the newly selected statistic. Both calls
                // assume ArenaStatisticListModel is not null.
                ControlUtil.RefreshView(this.ArenaStatisticListModel.ViewSource, nameof(this.SelectedStatistics));

                this.ArenaStatisticListModel.UpdatePercentage();
            }
        }
        public SubscriptionService SubscriptionService { get; }
        public ObservableCollection<ObserverUserItemModel> RedGroup { get; set; } = new ObservableCollection<ObserverUserItemModel>();
        public ObservableCollection<LegacyScoreboardItemModel> Scoreboards { get; set; } = new ObservableCollection<LegacyScoreboardItemModel>();
        public ObserverTestSettings TestSettings { get; set; } = new ObserverTestSettings();

        public ObserverView View
        {
            get => _view;
            set
            {
                if (Equals(value, _view))
                {
                    return;
                }

                _view = value;

                if (_view != null)
                {
                    // Removing the handler before adding it keeps at most one Loaded subscription
                    // when the same view instance is assigned again later.
                    _view.Loaded -= ViewLoaded;
                    _view.Loaded += ViewLoaded;
                }
                OnPropertyChanged(nameof(View));
            }
        }

        public ObserverViewModel( ApplicationCommands applicationCommands, GameService gameService, SubscriptionService subscriptionService, LoginService loginService, ConfigManager configManager )
        {
            // The statistics model is created first because the IsOrderByTeam and
            // SelectedStatistics setters and the event handlers all dereference it.
            this.ArenaStatisticListModel = new ArenaStatisticListModel(this);
            this.ArenaStatisticListModel.PercentUpdated += ArenaStatisticListModelOnPercentUpdated;
            this.ApplicationCommands = applicationCommands;
            GameService = gameService;
            SubscriptionService = subscriptionService;
            LoginService = loginService;
            RuntimeSettings = configManager.RuntimeSettings;
            // Settings changes for popout mode and health bar width arrive through this
            // subscription. See RuntimeOverlaySettingsOnPropertyChanged.
            RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings.PropertyChanged += RuntimeOverlaySettingsOnPropertyChanged;

            SubscriptionService.ObserverArenaStatusChanged += OnObserverArenaStatusChanged;
            SubscriptionService.OverlayRefreshRequired += SubscriptionServiceOnOverlayRefreshRequired;
            SubscriptionService.ArenaStatisticUpdate += SubscriptionServiceOnArenaStatisticUpdate;

            // This DispatcherTimer constructor also starts the timer, so ability re-enabling runs
            // from construction until Dispose.
            _updateTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(1200), DispatcherPriority.Normal, UpdateCallback, Dispatcher.CurrentDispatcher);
            GroupService.Instance.MyUserUpdated += OnInstanceOnMyUserUpdated;

            // This timer is not started here. It only begins counting once a scoreboard is shown.
            _scoreboardVisibleTimer = new DispatcherTimer( );
            _scoreboardVisibleTimer.Interval = TimeSpan.FromSeconds( 30 );
            _scoreboardVisibleTimer.Tick += ScoreboardVisibleTimerOnTick;
        }

        /// <summary>
        /// Each subscribed event source holds a reference to this instance, so every handler added
        /// in the constructor is removed here, and both timers are stopped so their ticks no longer
        /// reach it.
        /// </summary>
        public void Dispose()
        {
            SubscriptionService.ObserverArenaStatusChanged -= OnObserverArenaStatusChanged;
            SubscriptionService.OverlayRefreshRequired -= SubscriptionServiceOnOverlayRefreshRequired;
            SubscriptionService.ArenaStatisticUpdate -= SubscriptionServiceOnArenaStatisticUpdate;
            RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings.PropertyChanged -= RuntimeOverlaySettingsOnPropertyChanged;
            GroupService.Instance.MyUserUpdated -= OnInstanceOnMyUserUpdated;
            this.ArenaStatisticListModel.PercentUpdated -= ArenaStatisticListModelOnPercentUpdated;
            _updateTimer.Stop();
            _updateTimer.Tick -= UpdateCallback;
            _scoreboardVisibleTimer.Stop();
            _scoreboardVisibleTimer.Tick -= ScoreboardVisibleTimerOnTick;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Moves View between the GameView panel and a maximized popout window, following
        /// IsPopoutOverlay. A WPF element can have only one parent, so it is always removed from
        /// one panel before it is added to the other. Exceptions are logged and not rethrown.
        /// </summary>
        private void UpdatePopout()
        {
            // Runs when the popout closes, whether the user closed it or the else branch below
            // did. It hands the view back to the game panel and clears _win, so the next popout
            // creates a fresh window.
            void WinOnClosed(object sender, EventArgs d)
            {
                try
                {
                    _win.Closed -= WinOnClosed;
                    _win.ContentGrid?.Children?.Remove(this.View);
                    _gameViewGrid?.Children?.Add(this.View);
                    _win = null;
                }
                catch (Exception)
                {
                    
                }
            }

            try
            {
                if (RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings.IsPopoutOverlay)
                {
                    if (_win == null)
                    {
                        _win = new ObserverPopoutWindow();
                        _win.Closed += WinOnClosed;
                    }
                    if (_gameViewGrid == null)
                    {
                        // The parent search only works once the view is in the visual tree, which
                        // is why the first call comes from ViewLoaded. The result is kept for
                        // every later move.
                        _gameViewGrid = this.View?.TryFindParent<GameView>()?.GameObserverViewGrid;
                    }

                    _gameViewGrid?.Children?.Remove(this.View);
                    _win.ContentGrid.Children.Add(this.View);
                    _win.Show();
                    _win.WindowState = WindowState.Maximized;
                    CommonWindowUtil.GlobalActivate(_win);
                }
                else
                {
                    // Closing raises Closed, and WinOnClosed then moves the view back into the
                    // game panel. If no window exists, nothing happens.
                    _win?.Close();
                }
            }
            catch (Exception ex)
            {
                _log?.Warn(ex);
            }
        }

        /// <summary>
        /// Subscribes to arena statistics on the server, but only while statistics are expanded and
        /// the current user has a non-empty ArenaId. The response is discarded, and nothing is sent
        /// on collapse or when there is no arena.
        /// </summary>
        private async Task HandleStatisticsChanged()
        {
            if (IsStatisticsExpanded)
            {
                Guid arenaId = LoginService?.MyUser?.ArenaId ?? Guid.Empty;
                if (arenaId != Guid.Empty)
                {
                    // fire off to the server to let them know we're in teh arena if we want stats
                    using (HttpClient cl = LoginService.GetDefaultAuthClient())
                    {
                         _ = await HttpUtil.Request<SubscribeObserveArenaResponse>( 
                                cl, 
                                new SubscribeObserveArena
                                {
                                    ArenaId = arenaId
                                });
                    }
                }
            }
        }

        /// <summary>
        /// Full resync of both teams and all statistic rows from the server. It does nothing while
        /// the observer view is hidden. IsLoadingOverlay doubles as a reentrancy guard, and
        /// OnObserverArenaStatusChanged also ignores single updates while it is set.
        /// </summary>
        public async Task CmdRefreshStatusesCommand()
        {
            if (!RuntimeSettings.RuntimeOverlaySettings.IsObserverViewVisible)
            {
                // nothing to do
                return;
            }
            if (this.IsLoadingOverlay)
            {
                return;
            }

            try
            {
                this.IsLoadingOverlay = true;
                UserItemModel myUser = LoginService.MyUser;
                // A missing arena id is sent as Guid.Empty rather than skipping the request.
                Guid myUserArenaId = myUser.ArenaId ?? Guid.Empty;
                // Invoke runs the lambda on the UI thread, where the bound collections must be
                // changed, and returns its Task. Awaiting that Task keeps IsLoadingOverlay true
                // until every HTTP call and rebuild step has finished.
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    await HandleStatisticsChanged();

                    using (HttpClient cl = LoginService.GetDefaultAuthClient())
                    {
                        GetObserverPlayerDetailsResponse ret = await HttpUtil.Request<GetObserverPlayerDetailsResponse>(
                            cl,
                            new GetObserverPlayerDetails()
                            {
                                ArenaId = myUserArenaId
                            }); ;
                        // A null response leaves the current teams and statistics untouched.
                        if (ret != null)
                        {
                            try
                            {
                                // The groups are emptied and then rebuilt from the statuses. Every
                                // player therefore gets a fresh model, and its resolved effects
                                // and abilities are rebuilt from scratch.
                                if (RedGroup.Count > 0)
                                {
                                    RedGroup.Clear();
                                }
                            }
                            catch (Exception)
                            {
                            }

                            try
                            {
                                if (BlueGroup.Count > 0)
                                {
                                    BlueGroup.Clear();
                                }
                            }
                            catch (Exception)
                            {
                            }

                            List<StatusArenaUpdates> statusUpdates = ret?.Statuses?.StatusArenaUpdates?.ToList();
                            if (statusUpdates != null)
                            {
                                foreach (StatusArenaUpdates update in statusUpdates)
                                {
                                    HandleStatusUpdate(update);
                                }
                            }

                            // The rows are rebuilt with Stat 0, TeamIndex 0 for red players and 1
                            // for blue players. SubscriptionServiceOnArenaStatisticUpdate only
                            // updates existing rows, so users who are not in either group here
                            // never receive statistics.
                            ArenaStatisticListModel.Statistics.Clear();
                            foreach (EVisibleArenaStatistics arenaStatistic in _visibleArenaStatistics)
                            {
                                foreach (ObserverUserItemModel item in RedGroup)
                                {
                                    ArenaStatisticListModel.Statistics.Add( new ArenaStatisticCompositeItemModel
                                    {
                                        UserId = item.UserId,
                                        Statistic = arenaStatistic,
                                        Stat = 0,
                                        TeamIndex = 0
                                    });
                                }

                                foreach (ObserverUserItemModel item in BlueGroup)
                                {
                                    ArenaStatisticListModel.Statistics.Add(new ArenaStatisticCompositeItemModel
                                    {
                                        UserId = item.UserId,
                                        Statistic = arenaStatistic,
                                        Stat = 0,
                                        TeamIndex = 1,
                                    });
                                }
                            }
                            UpdateVisibleStatistics();

                            // The comparison with true treats a null InArena as false.
                            // IsRedTeamVisible here still holds the value from before this
                            // refresh, because TryUpdateVisibleTeam only runs on the next step.
                            if (myUser.InArena == true)
                            {
                                GameService.TriggerAudioHotkey(IsRedTeamVisible ? EAudioTrigger.STARTQUEUE : EAudioTrigger.ENDQUEUE);
                            }

                            TryUpdateVisibleTeam();
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                _log?.Warn(ex);
            }
            finally
            {
                this.IsLoadingOverlay = false;
            }
        }

        /// <summary>
        /// Spectators and users with the observer override see both teams. Anyone else sees only
        /// the team whose group contains their own UserId, and sees neither team if they are in no
        /// group. Exceptions are swallowed.
        /// </summary>
        private void TryUpdateVisibleTeam()
        {
            try
            {
                if (LoginService.IsSpectating || LoginService.HasObserverOverride)
                {
                    // always observe for spectators
                    IsBlueTeamVisible = true;
                    IsRedTeamVisible = true;
                }
                else
                {
                    Guid? myUserUserId = LoginService?.MyUser?.UserId;
                    IsRedTeamVisible = RedGroup.FirstOrDefault(o => o?.UserId == myUserUserId) != null;
                    IsBlueTeamVisible = BlueGroup.FirstOrDefault(o => o?.UserId == myUserUserId) != null;
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Merges one player status into the team lists. A known player only takes the fields that
        /// the update carries, so null values keep their old state. An unknown player gets a new
        /// model. Effects and abilities are then reconciled against the icon tables. A player is
        /// placed in a group only when its TeamId is 0 or 1, and a known player whose TeamId
        /// changed is not moved here.
        /// </summary>
        private void HandleStatusUpdate(StatusArenaUpdates status)
        {
            // status updates come in loops - not lists ready for ui update consumption
            if (status == null)
            {
                return;
            }

            ObserverUserItemModel player = RedGroup.FirstOrDefault(o => o.UserId == status.UserId) ?? 
                                           BlueGroup.FirstOrDefault(o => o.UserId == status.UserId);
            if (player == null)
            {
                EOverlayPlayerStatus? playerStatus = status.PlayerStatus;
                // A reported health of 0 overrides whatever status a new player arrives with.
                if (status.Health.HasValue && status.Health == 0)
                {
                    playerStatus = EOverlayPlayerStatus.Dead;
                }
                player = new ObserverUserItemModel()
                {
                    CharacterClass = status.CharacterClass,
                    Health = status.Health,
                    PetHealth = status.PetHealth,
                    PlayerStatus = playerStatus,
                    UserId = status.UserId,
                    Abilities = status.Abilities,
                    Effects = status.Effects,
                    TeamId = status.TeamId
                };
            }
            else
            {
                if (status.Health.HasValue)
                {
                    player.Health = status.Health;
                    if (player.Health == 0)
                    {
                        // This writes into the incoming update so that the PlayerStatus copy
                        // further down marks the player Dead. That is why this health check must
                        // stay ahead of that copy.
                        status.PlayerStatus = EOverlayPlayerStatus.Dead;
                    }
                }

                if (status.TeamId.HasValue)
                {
                    player.TeamId = status.TeamId;
                }

                if (status.PetHealth.HasValue)
                {
                    player.PetHealth = status.PetHealth;
                }

                if (status.Effects != null)
                {
                    player.Effects = status.Effects;
                }

                if (status.Abilities != null)
                {
                    player.Abilities = status.Abilities;
                }

                if (status.CharacterClass != null)
                {
                    player.CharacterClass = status.CharacterClass;
                }

                if (status.PlayerStatus.HasValue)
                {
                    player.PlayerStatus = status.PlayerStatus;
                }
            }

            // The ToList call materializes the stale entries before removal, because removing
            // items while enumerating ResolvedEffects would throw. An effect counts as stale when
            // its Id is absent from the latest Effects list.
            if (player.Effects != null)
            {
                // remove dead effects
                foreach (var removeEffect in player.ResolvedEffects.Where(o =>
                             player.Effects.All(fx => fx.Id != o.Id)).ToList())
                {
                    player.ResolvedEffects.Remove(removeEffect);
                }

                foreach (StatusEffect newEffectStatuses in player.Effects.Where(o => o.Id != 0))
                {
                    // The spell's own icon is preferred. Ability entries, and ids with no spell
                    // icon, use the GameIcons entry with the same index. Ids that resolve to
                    // neither are skipped.
                    GameService.GameIconItemModel newEffect =
                        GameService.GameSpells.FirstOrDefault(o => o.Index == newEffectStatuses.Id)?.Icon;
                    if (newEffect == null || newEffectStatuses.IsAbility)
                    {
                        newEffect = GameService.GameIcons.FirstOrDefault(o => o.Index == newEffectStatuses.Id);
                    }

                    if (newEffect != null)
                    {
                        StatusEffectItemModel resolvedEffect =
                            player.ResolvedEffects.FirstOrDefault(o => o.Id == newEffectStatuses.Id);
                        if (resolvedEffect == null)
                        {
                            resolvedEffect = new StatusEffectItemModel()
                            {
                                Id = newEffectStatuses.Id,
                                CropRectangle = GetLocationFromIcon(newEffect),
                                IsImmunity = newEffectStatuses.IsImmunity,
                                SpellId = newEffectStatuses.Id,
                                SpellIconBorder = newEffect.Border,
                                SpellIconIndex = newEffect.Location,
                            };
                        }
                        else
                        {
                            resolvedEffect.IsImmunity = newEffectStatuses.IsImmunity;
                        }

                        // Effects that already exist only have IsImmunity updated in place above.
                        // Only an id that is not already present is added, which keeps one entry
                        // per id.
                        if (player.ResolvedEffects.All(effect => effect.SpellId != newEffectStatuses.Id))
                        {
                            player.ResolvedEffects.Add(resolvedEffect);
                        }
                    }
                }
            }

            if (player.Abilities != null)
            {
                // Abilities are matched by SpellId, not Id. Any resolved ability missing from the
                // new list is dropped, using the same materialize-then-remove pattern as for
                // effects.
                foreach (var removeAbility in player.ResolvedAbilities.Where(ability => 
                             player.Abilities.All(skill => skill.Id != ability.SpellId)).ToList())
                {
                    player.ResolvedAbilities.Remove(removeAbility);
                }

                foreach (StatusSkill newAbilityStatus in player.Abilities)
                {
                    GameService.GameIconItemModel newAbility =
                        GameService.GameSpells.FirstOrDefault(o => o.Index == newAbilityStatus.Id)?.Icon;
                    if (newAbility == null || newAbilityStatus.IsAbility)
                    {
                        newAbility = GameService.GameIcons.FirstOrDefault(o => o.Index == newAbilityStatus.Id);
                    }

                    if (newAbility != null)
                    {
                        ObserverAbilityItemModel resolvedAbility =
                            player.ResolvedAbilities.FirstOrDefault(o => o.SpellId == newAbilityStatus.Id);
                        // A positive DisabledDuration means the ability is currently unusable.
                        // Zero or a negative value enables it.
                        bool isDisabled = newAbilityStatus.DisabledDuration > 0;
                        if (resolvedAbility == null)
                        {
                            resolvedAbility = new ObserverAbilityItemModel
                            {
                                CropRectangle = GetLocationFromIcon(newAbility),
                                IsDisabled = isDisabled,
                                SpellId = newAbilityStatus.Id,
                                SpellIconBorder = newAbility.Border,
                                SpellIconIndex = newAbility.Location
                            };
                        }
                        else
                        {
                            resolvedAbility.IsDisabled = isDisabled;
                        }

                        EnableAfterDisableDuration(newAbilityStatus, resolvedAbility);

                        if (player.ResolvedAbilities.All(effect => effect.SpellId != newAbilityStatus.Id))
                        {
                            player.ResolvedAbilities.Add(resolvedAbility);
                        }
                    }
                }
            }
            
            // A player with any TeamId other than 0 or 1, including null, ends up in neither
            // group. The All check stops duplicates when an existing player is updated again.
            if (player.TeamId == 0)
            {
                if (RedGroup.All(o => o.UserId != player.UserId))
                {
                    RedGroup.Add(player);
                }
            }
            else if (player.TeamId == 1)
            {
                if (BlueGroup.All(o => o.UserId != player.UserId))
                {
                    BlueGroup.Add(player);
                }
            }
        }

        /// <summary>
        /// Stores the moment when a disabled ability should turn usable again. UpdateCallback
        /// clears IsDisabled on its first tick after that time. For example, 4500 ms is re-enabled
        /// between 4.5 and about 5.7 seconds later. Zero or negative durations leave EnableTime as
        /// it is.
        /// </summary>
        private void EnableAfterDisableDuration(StatusSkill skill, ObserverAbilityItemModel observerAbilityItemModel)
        {
            // check if enable time is set and still false, in that case we need to auto enable it after the time is exceeded
            int disabled = skill.DisabledDuration;
            if (disabled > 0)
            {
                observerAbilityItemModel.EnableTime = DateTime.UtcNow + TimeSpan.FromMilliseconds(disabled);
            }
        }

        public Int32Rect GetLocationFromIcon(GameService.GameIconItemModel icon)
        {
            int row = icon.Location % 100;
            int x = (row * 32) % 320;
            int y = (row / (320 / 32)) * 32;
            return new Int32Rect(x, y, 32, 32);
        }

        /// <summary>
        /// Always empties both teams first. When enabled, it fills them with fake players built
        /// from GroupService users, random classes, random abilities and random effects. When
        /// disabled, the teams simply stay empty until the next refresh.
        /// </summary>
        private void HandleTestMode(bool enabled)
        {
            RedGroup.Clear();
            BlueGroup.Clear();
            
            if (enabled)
            {
                Random rand = new Random();
                // Between 1 and 7 players, because the upper bound of Next is exclusive.
                int playerCount = rand.Next(1, 8);

                var spells = GameService.GameSpells;

                // filter to only icons for example
                var abilities = spells.Where(o => 
                        o.Icon != null && o.Icon.Border == 6)
                    .ToList();

                // If no spell passes the filter, abilityCount is 0, Next(0, 0) returns 0, and
                // ElementAtOrDefault yields null, so no abilities are added.
                int abilityCount = abilities.Count();

                foreach (int val in Enumerable.Range(0, playerCount))
                {
                    UserItemModel user = GroupService.Instance.Users.ElementAtOrDefault(val);
                    if (user != null)
                    {
                        EAvalonValidClassBans classBan = ClassEnums.ElementAtOrDefault(rand.Next(0, ClassEnums.Count - 1));
                        ObserverUserItemModel observerUser = new ObserverUserItemModel()
                        {
                            UserId = user.UserId,
                            CharacterClass = classBan.ToString()
                        };

                        // Each fake player gets 4 to 6 ability picks. Duplicates are possible
                        // because picks are independent.
                        foreach (int abilityVal in Enumerable.Range(0, rand.Next(4, 7)))
                        {
                            int random = rand.Next(0, abilityCount);
                            GameService.GameSpellItemModel spell =
                                abilities.ElementAtOrDefault(random);

                            if (spell != null)
                            {
                                GameService.GameIconItemModel icon = spell.Icon;
                                bool disabled = rand.Next(0, 2) == 1;
                                ObserverAbilityItemModel resolvedIcon = new ObserverAbilityItemModel()
                                {
                                    CropRectangle = GetLocationFromIcon(icon),
                                    IsDisabled = disabled,
                                    SpellIconIndex = spell.Icon.Location,
                                    SpellId = spell.Index,
                                    SpellIconBorder = spell.Icon.Border
                                };
                                observerUser.ResolvedAbilities.Add(resolvedIcon);
                            }
                        }

                        foreach (int effectVal in Enumerable.Range(0, 5))
                        {
                            GameService.GameSpellItemModel spell =
                                spells.FirstOrDefault(o => o.Index == rand.Next(30, 4000));

                            if (spell != null)
                            {
                                GameService.GameIconItemModel icon = spell.Icon;
                                StatusEffectItemModel resolvedIcon = new StatusEffectItemModel()
                                {
                                    CropRectangle = GetLocationFromIcon(icon),
                                    IsImmunity = true,
                                    SpellIconIndex = spell.Icon.Location,
                                    SpellId = spell.Index,
                                    SpellIconBorder = spell.Icon.Border
                                };
                                observerUser.ResolvedEffects.Add(resolvedIcon);
                            }
                        }

                        // With blue enabled, the same model instance is placed in both teams, so
                        // changes to it show up on both sides.
                        RedGroup.Add(observerUser);
                        if (TestSettings.IsBlueTeamEnabled)
                        {
                            BlueGroup.Add(observerUser);
                        }

                        // Unless multiple players are requested, the loop stops after the first
                        // user that exists.
                        if (!TestSettings.IsLoadingMultiplePlayers)
                        {
                            break;
                        }
                    }
                }
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Assigns the value and raises PropertyChanged only on a real change. It returns whether
        /// it did, so callers can react only to transitions.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Among the rows for the selected statistic, only the eight highest Stat values are
        /// visible. OrderByDescending is stable, so ties keep insertion order, with red rows before
        /// blue. For example, with ten rows the two lowest are hidden. Rows for other statistics
        /// keep their previous flag.
        /// </summary>
        private void UpdateVisibleStatistics()
        {
            try
            {
                List<ArenaStatisticCompositeItemModel>
                    sortedList = this.ArenaStatisticListModel.Statistics.Where(o => o.Statistic == this.SelectedStatistics)
                        .OrderByDescending(o => o.Stat).ToList();
                int i = 0;
                foreach (ArenaStatisticCompositeItemModel observerArena in sortedList)
                {
                    observerArena.IsVisible = i < 8;
                    i++;
                }
            }
            catch (Exception ex)
            {
                _log?.Warn(ex.Message);
            }
        }

        /// <summary>
        /// Requests scoreboards for the match already shown. If no loaded scoreboard has a nonzero
        /// MatchId, 0 is sent. A null response or a null list leaves the current scoreboards as
        /// they are.
        /// </summary>
        public async Task LoadScoreboardCommandAsync()
        {
            using (HttpClient cl = LoginService.GetDefaultWebAuthClient())
            {
                GetScoreboardsByMatchIdResponse ret = await HttpUtil.Request<GetScoreboardsByMatchIdResponse>(
                    cl,
                    new GetScoreboardsByMatchId
                    {
                        MatchId = ScoreboardMatchId
                    });

                if (ret?.Scoardboards != null)
                {
                    await LoadScoreboardAsync(ret.Scoardboards);
                }
            }
        }

        /// <summary>
        /// Computed on each read, so LoadScoreboardAsync raises its change notification by hand
        /// after replacing the list.
        /// </summary>
        public int ScoreboardMatchId
        {
            get { return Scoreboards?.FirstOrDefault(o => o.MatchId != 0)?.MatchId ?? 0; }
        }

        /// <summary>
        /// Replaces the scoreboard rows. Teams starting with r in any case come first, then other
        /// teams, and rows with a null Team come last, because null sorts lowest for a nullable
        /// bool. Only the first winning row shows the victory marker. The method has no await and
        /// completes synchronously. Showing the board restarts the 30 second hide timer.
        /// </summary>
        public async Task LoadScoreboardAsync(List<LegacyScoardboard> scoardboards)
        {
            Scoreboards.Clear();
            bool showVictory = false;
            foreach (LegacyScoardboard scoardboard in scoardboards.OrderByDescending(o => o.Team?.ToLower()?.StartsWith('r')))
            {
                Scoreboards.Add(new LegacyScoreboardItemModel
                {
                    GameName = "", // load this on server
                    IsDummy = false,
                    IsShowingVictory = !showVictory && scoardboard.Victory,
                    DraftId = null, 
                    ArenaId = null,
                    ArenaDuration = scoardboard.ArenaDuration,
                    Cc = scoardboard.Cc,
                    Class = scoardboard.Class,
                    Created_At = scoardboard.Created_At,
                    Created_AtOld = scoardboard.Created_AtOld,
                    DamageDealt = scoardboard.DamageDealt,
                    DamageTaken = scoardboard.DamageTaken,
                    Deathblows = scoardboard.Deathblows,
                    Healed = scoardboard.Healed,
                    MatchId = scoardboard.MatchId,
                    PlayerName = scoardboard.PlayerName,
                    Rank = scoardboard.Rank,
                    SpellsCast = scoardboard.SpellsCast,
                    Team = scoardboard.Team,
                    Victory = scoardboard.Victory,
                    UserId = scoardboard.UserId,
                    AbilitiesUsed = scoardboard.AbilitiesUsed,
                    StatDecreases = scoardboard.StatDecreases,
                    TwitchVideoId = scoardboard.TwitchVideoId,
                    AverageRating = scoardboard.AverageRating,
                    CommentCount = scoardboard.CommentCount
                });
                
                if (scoardboard.Victory)
                {
                    showVictory = true;
                }
            }
            OnPropertyChanged(nameof(this.ScoreboardMatchId));
            this.IsScoreboardVisible = true;
        }

        /// <summary>
        /// Fires 30 seconds after the board was shown. The timer keeps ticking afterwards, but
        /// setting false again changes nothing.
        /// </summary>
        private  void ScoreboardVisibleTimerOnTick(object sender, EventArgs e)
        {
            this.IsScoreboardVisible = false;
        }

        /// <summary>
        /// Popout placement waits until the view is actually visible, because the parent GameView
        /// lookup needs the tree. Once that has happened, the handler unsubscribes, and later
        /// popout changes come only from the settings handler. A load while the view is hidden
        /// keeps the handler for the next Loaded.
        /// </summary>
        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            if ( View.IsVisible )
            {
                _view.Loaded -= ViewLoaded;
                UpdatePopout();
            }
        }

        private void OnInstanceOnMyUserUpdated()
        {
            TryUpdateVisibleTeam();
        }

        /// <summary>
        /// Reacts to overlay window settings by property name, so these strings must match the
        /// settings' property names. Popout toggles move the view. Width changes make every player
        /// recompute its health bars. Any other property is ignored.
        /// </summary>
        private void RuntimeOverlaySettingsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsPopoutOverlay":
                    UpdatePopout();
                    break;
                case "GroupHealthBarWidth":
                    try
                    {
                        foreach (ObserverUserItemModel red in RedGroup)
                        {
                            red.UpdateHealthBars();
                        }

                        foreach (ObserverUserItemModel blue in BlueGroup)
                        {
                            blue.UpdateHealthBars();
                        }
                    }
                    catch (Exception)
                    {
                        
                    }
                    break;
            }
        }

        private void ArenaStatisticListModelOnPercentUpdated()
        {
            // Column widths depend on the recomputed percentages. This call assumes View has been
            // assigned.
            this.View.AutoSizedGridView.UpdateColumns();
        }

        /// <summary>
        /// Copies each present value into the matching row for that user and statistic. Rows exist
        /// only for players loaded by the last refresh, so values for unknown users or missing rows
        /// are dropped. Updates with an empty UserId are skipped. After all updates, visibility and
        /// percentages are recomputed once.
        /// </summary>
        private void SubscriptionServiceOnArenaStatisticUpdate(StatisticArenaUpdates obj)
        {
            try
            {
                foreach (ArenaStatisticUpdate statisticUpdate in obj.Updates)
                {
                    if (statisticUpdate.UserId == Guid.Empty)
                    {
                        continue;
                    }

                    if (statisticUpdate.Abilities.HasValue)
                    {
                        ArenaStatisticCompositeItemModel stat = this.ArenaStatisticListModel.Statistics.FirstOrDefault(o => o
                            .UserId == statisticUpdate.UserId && o.Statistic == EVisibleArenaStatistics.Abilities_Used);
                        if (stat != null)
                        {
                            stat.Stat = statisticUpdate.Abilities.Value;
                        }
                    }

                    if (statisticUpdate.Cc.HasValue)
                    {
                        ArenaStatisticCompositeItemModel stat = this.ArenaStatisticListModel.Statistics.FirstOrDefault(o => o.UserId == statisticUpdate.UserId && o.Statistic == EVisibleArenaStatistics.Crowd_Control);
                        if (stat != null)
                        {
                            stat.Stat = statisticUpdate.Cc.Value;
                        }
                    }

                    if (statisticUpdate.Damage.HasValue)
                    {
                        ArenaStatisticCompositeItemModel stat = this.ArenaStatisticListModel.Statistics.FirstOrDefault(o => o
                            .UserId == statisticUpdate.UserId && o.Statistic == EVisibleArenaStatistics.Damage_Given);
                        if (stat != null)
                        {
                            stat.Stat = statisticUpdate.Damage.Value;
                        }
                    }

                    if (statisticUpdate.Debuffs.HasValue)
                    {
                        ArenaStatisticCompositeItemModel stat = this.ArenaStatisticListModel.Statistics.FirstOrDefault(o => o
                            .UserId == statisticUpdate.UserId && o.Statistic == EVisibleArenaStatistics.Stat_Decreases);
                        if (stat != null)
                        {
                            stat.Stat = statisticUpdate.Debuffs.Value;
                        }
                    }

                    if (statisticUpdate.Healed.HasValue)
                    {
                        ArenaStatisticCompositeItemModel stat = this.ArenaStatisticListModel.Statistics.FirstOrDefault(o => o
                            .UserId == statisticUpdate.UserId && o.Statistic == EVisibleArenaStatistics.Healed);
                        if (stat != null)
                        {
                            stat.Stat = statisticUpdate.Healed.Value;
                        }
                    }

                    if (statisticUpdate.Interrupt.HasValue)
                    {
                        ArenaStatisticCompositeItemModel stat = this.ArenaStatisticListModel.Statistics.FirstOrDefault(o => o
                            .UserId == statisticUpdate.UserId && o.Statistic == EVisibleArenaStatistics.Interrupt_Duration);
                        if (stat != null)
                        {
                            // Only the interrupt value is divided by 1000. Every other statistic
                            // is stored as received.
                            stat.Stat = statisticUpdate.Interrupt.Value / 1000;
                        }
                    }

                    if (statisticUpdate.Kills.HasValue)
                    {
                        ArenaStatisticCompositeItemModel stat = this.ArenaStatisticListModel.Statistics.FirstOrDefault(o => o
                            .UserId == statisticUpdate.UserId && o.Statistic == EVisibleArenaStatistics.Kills);
                        if (stat != null)
                        {
                            stat.Stat = statisticUpdate.Kills.Value;
                        }
                    }

                    if (statisticUpdate.Taken.HasValue)
                    {
                        ArenaStatisticCompositeItemModel stat = this.ArenaStatisticListModel.Statistics.FirstOrDefault(o => o
                            .UserId == statisticUpdate.UserId && o.Statistic == EVisibleArenaStatistics.Damage_Taken);
                        if (stat != null)
                        {
                            stat.Stat = statisticUpdate.Taken.Value;
                        }
                    }

                    if (statisticUpdate.Spells.HasValue)
                    {
                        ArenaStatisticCompositeItemModel stat = this.ArenaStatisticListModel.Statistics.FirstOrDefault(o => o
                            .UserId == statisticUpdate.UserId && o.Statistic == EVisibleArenaStatistics.Spells_Cast);
                        if (stat != null)
                        {
                            stat.Stat = statisticUpdate.Spells.Value;
                        }
                    }
                }

                UpdateVisibleStatistics();
                this.ArenaStatisticListModel.UpdatePercentage();
            }
            catch (Exception ex)
            {
                _log?.Warn(ex);
            }
        }

        private void SubscriptionServiceOnOverlayRefreshRequired(GetObserverPlayerDetails obj)
        {
            // The refresh is started without awaiting it, and the refresh itself guards against
            // overlapping runs.
            CmdRefreshStatusesCommand().ConfigureAwait(false);
        }

        /// <summary>
        /// Updates that arrive during a refresh are dropped, because the refresh reloads every
        /// player anyway. A full refresh is forced when the player is unknown, when its team
        /// differs from the update, or when any player sits in the wrong group. An update with no
        /// TeamId for a known player also forces one, since a stored 0 differs from null. Otherwise
        /// only this player is merged.
        /// </summary>
        private async void OnObserverArenaStatusChanged(StatusArenaUpdates status)
        {
            // if users are getting queued - refresh whats beign displayed on the overlay stats
            if (this.IsLoadingOverlay)
            {
                return;
            }

            ObserverUserItemModel user = RedGroup.FirstOrDefault(o => o.UserId == status.UserId) ??
                                         BlueGroup.FirstOrDefault(o => o.UserId == status.UserId);
            // resync if either group have changed their teamids
            if (user == null || 
                user.TeamId != status.TeamId || 
                RedGroup.Any(u => u.TeamId != 0) ||
                BlueGroup.Any(u => u.TeamId != 1))
            {
                await CmdRefreshStatusesCommand();
            }
            else
            {
                HandleStatusUpdate(status);
            }
        }

        /// <summary>
        /// Every 1.2 seconds, abilities whose EnableTime has passed are re-enabled, and
        /// DateTime.MinValue is restored to mark that no re-enable is pending. In test mode it also
        /// randomizes health and pet health, and adds to the selected statistic.
        /// </summary>
        private void UpdateCallback(object sender, EventArgs e)
        {
            DateTime now = DateTime.UtcNow;
            try
            {
                foreach (ObserverUserItemModel red in RedGroup)
                {
                    foreach (ObserverAbilityItemModel ability in red.ResolvedAbilities)
                    {
                        if (ability.IsDisabled && ability.EnableTime != DateTime.MinValue && ability.EnableTime < now)
                        {
                            ability.IsDisabled = false;
                            ability.EnableTime = DateTime.MinValue;
                        }
                    }
                }
                foreach (ObserverUserItemModel blue in BlueGroup)
                {
                    foreach (ObserverAbilityItemModel ability in blue.ResolvedAbilities)
                    {
                        if (ability.IsDisabled && ability.EnableTime != DateTime.MinValue && ability.EnableTime < now)
                        {
                            ability.IsDisabled = false;
                            ability.EnableTime = DateTime.MinValue;
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }

            if (!TestSettings.IsHealthChangeEnabled)
            {
                // do nothing
                return;
            }

            Random rand = new Random();

            foreach (ObserverUserItemModel red in RedGroup)
            {
                // Health falls between 25 and 99. Pet health is either another random value in
                // that range or 0, with even odds.
                red.Health = (byte)rand.Next(25, 100);
                if (rand.Next(0, 2) == 1)
                {
                    red.PetHealth = (byte)rand.Next(25, 100);
                }
                else
                {
                    red.PetHealth = 0;
                }
            }

            foreach (ObserverUserItemModel blue in BlueGroup)
            {
                blue.Health = (byte)rand.Next(25, 100);
                if (rand.Next(0, 2) == 1)
                {
                    blue.PetHealth = (byte)rand.Next(25, 100);
                }
                else
                {
                    blue.PetHealth = 0;
                }
            }

            foreach (ArenaStatisticCompositeItemModel stat in ArenaStatisticListModel.Statistics.Where(
                         o => o.Statistic == SelectedStatistics))
            {
                // Each tick adds 25 to 1999 to every row of the selected statistic. Percentages
                // are recomputed afterwards, but row visibility is not.
                stat.Stat += rand.Next(25, 2000);
            }
            this.ArenaStatisticListModel.UpdatePercentage();
        }
    }
}

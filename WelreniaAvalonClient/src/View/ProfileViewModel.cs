/*
 * Backs a WPF profile screen with two modes: an overview list of players, and one selected
 * player's match history, class and role figures, peer and foe tables and captain stats, all
 * fetched through authenticated web clients from LoginService. Choosing a player goes through
 * ChangeUser. It replaces the shared refresh token source, then runs the full refresh, the peer
 * and foe search-list load and the captain stats load together; several of these loads check that
 * token, or compare against the user they started with, before writing results. Date, result,
 * group-size, class, peer and foe filters all feed CmdRefreshScoreboards, which loads twenty
 * matches per page and uses the lowest match id loaded as the paging cursor. Filters edited inside
 * a popup only mark themselves dirty and reload when the popup closes. Bound collections are
 * filled on the dispatcher, and CollectionViewSource filters and sort descriptions decide what
 * each list shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Welrenia.Avalon.Client.Enum;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Arena;
using Welrenia.Avalon.Client.View.Classes;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.SignalR;
using Welrenia.Avalon.Communication.DataObject.Web;
using RalvoZa.Controllers.Group;
using log4net;
using Prism.Commands;
using ServiceStack;
using Unity;

namespace Welrenia.Avalon.Client.View;

public class ProfileViewModel : INotifyPropertyChanged, IConnectedHomeView
{
    private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType!);

    private DelegateCommand<object>? _addClassFilterCommand;
    private DelegateCommand<object>? _addFoeFilterCommand;
    private DelegateCommand<object>? _addPeerFilterCommand;
    private GetClassInformationResponse? _proArenaClassInformation;
    private AvalonCaptainItemModel? _proCaptainStats;
    private CollectionViewSource _proCheckedClassFilterCollectionViewSource = null!;
    /// <summary>
    /// Index 2 maps to a depth of 250 matches in UpdateClassData, so the class table starts at that
    /// depth rather than the smallest one.
    /// </summary>
    private int _proClassDataSearchIndex = 2;
    private CollectionViewSource _proClassFilterCollectionViewSource = null!;
    private ObservableCollection<ArenaClassInformationItemModel> _proClassPlayedData = null!;
    private DelegateCommand? _clearFoesFilterCommand;
    private DelegateCommand? _clearGroupSizeFilterCommand;
    private DelegateCommand? _clearPeersFilterCommand;
    private DelegateCommand? _clearSelectedClassFilterCommand;
    private DelegateCommand<object>? _copyProfileLinkExternalCommand;
    private ObservableCollection<LegacyScoreboardItemModel> _proDetailedMatchEntries = new();
    private DelegateCommand? _enableTextSortingCommand;
    private DelegateCommand? _enableTotalGameSortCommand;
    private string _proFilterFoesText = null!;
    private int _proFilterGroupSize;
    /// <summary>
    /// Total is also the value IsDefaultFilters and the clear and reset paths treat as "no
    /// group-size filter".
    /// </summary>
    private ENumberMatchType _proFilterGroupType = ENumberMatchType.Total;
    private string _proFilterPeersText = null!;
    private CollectionViewSource _proFoePlayerListViewSource = null!;
    private int _proFoeSearchIndex;
    private ObservableCollection<FoeDataItemModel> _proGetFoeData = null!;
    private ObservableCollection<PeerDataItemModel> _proGetPeerData = null!;
    private bool _proIsCcRole;
    private bool _proIsClassFilterOpen;
    private bool _proIsDpsRole;
    private bool _proIsFilterGroupSizeOpen;
    private bool _proIsLoading;
    private bool _proIsLoadingHoverStats;
    private bool _isLoadingOverview;
    private bool _proIsMainSupportRole;
    private bool _proIsMatchDetailsVisible;
    private bool _proIsNukerRole;
    /// <summary>
    /// Starts true to match the Name-ascending sort the constructor puts on the peer and foe views;
    /// UpdateListFilter swaps the sort whenever this flips.
    /// </summary>
    private bool _proIsOrderingFilterListByName = true;
    private bool _proIsPopupVisible;
    private bool _proIsSearchingMatchId;
    private bool _proIsSecondarySupportRole;
    private bool _proIsTankRole;
    private DelegateCommand<object>? _loadAdvancedStatsCommand;
    private DelegateCommand<object>? _loadClassOverviewCommand;
    private DelegateCommand<object>? _loadMatchHistoryCommand;
    private DelegateCommand<object>? _loadProfileCommand;
    private DelegateCommand<object>? _loadTwitchReplayCommand;
    private DelegateCommand<object>? _loadTwitchReplayMatchIdCommand;
    private int? _proMatchFilterID;
    private DelegateCommand? _openOverviewCommand;
    private DelegateCommand<object>? _openProfileLinkExternalCommand;
    private string _proOverviewFilterText = null!;
    /// <summary>
    /// -1 means no paging cursor. CmdRefreshScoreboards sends -1 for a first page, and every filter
    /// change or clear resets it here so a later scroll starts from the newest match again.
    /// </summary>
    private int _proPaginationMatchId = -1;
    private CollectionViewSource _proPeerPlayerListViewSource = null!;
    private int _proPeerSearchIndex;
    private object _proPopupItem = null!;
    private AvalonProfileStats? _proProfileStats;
    private DelegateCommand? _refreshAllCommand;
    private DelegateCommand? _refreshScoreboards;
    private DelegateCommand? _resetColumnConfigurationCommand;
    private ClassRoleInformation? _proRoleInformation;
    private ScoreboardColumnOptions _scoreboardColumnOptions = null!;
    private ArenaClassInformationItemModel? _proSelectedClass;
    private ESearchRangeType _proSelectedDateFilter;
    private FoeDataItemModel? _proSelectedFoe;
    private LegacyScoreboardItemModel? _proSelectedGameHistory;
    private PeerDataItemModel? _proSelectedPeer;
    private EScoreboardResultFilter _proSelectedResultFilter;
    private int _selectedTabIndex;
    private DelegateCommand<object>? _shareProfileMatchCommand;
    private DelegateCommand? _toggleGroupSizeTypeCommand;
    private bool _proIsOverviewButtonVisible;

    public ObservableCollection<AvalonDraftBan> Bans { get; set; } = new();

    /// <summary>
    /// Each command is built on first read and cached in its field, so repeated binding reads share
    /// one instance. The async lambda is awaited inside the command, so the caller gets no task
    /// back.
    /// </summary>
    public DelegateCommand<object> AddClassFilterCommand =>
        _addClassFilterCommand ??= new(async o => await CmdAddClassFilterCommand(o));

    public DelegateCommand<object> AddFoeFilterCommand =>
        _addFoeFilterCommand ??= new(async o => await CmdAddFoeFilterCommand(o));

    public DelegateCommand<object> AddPeerFilterCommand =>
        _addPeerFilterCommand ??= new(async o => await CmdAddPeerFilterCommand(o));

    public GetClassInformationResponse? ArenaClassInformation
    {
        get => _proArenaClassInformation;
        set
        {
            // Both win-percentage properties are computed from this value, so they are raised as
            // well; without that the bound percentages would keep showing the previous player's
            // numbers.
            if (Equals(value, _proArenaClassInformation)) return;

            _proArenaClassInformation = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(WinPercentage));
            OnPropertyChanged(nameof(TotalWinPercentage));
        }
    }

    /// <summary>
    /// Recomputed from RecentGameHistory every time it is read. CmdRefreshScoreboards raises it
    /// after appending matches, which is the only point at which it is refreshed in the view.
    /// </summary>
    public ScoreboardAverageItemModel? Averages
    {
        get
        {
            try
            {
                var history = RecentGameHistory;
                var total = history.Count;

                var wins = history.Count(o => o.Victory);
                // Dividing only when wins is positive also covers an empty history, where total is
                // 0. Example: 3 games with 2 victories gives 2 / 3, about 0.667, which later
                // prints as a percentage.
                var winRate = wins <= 0 ? 0d : (double)wins / total;

                // MaxBy returns null on an empty history, which is why every Max field below is
                // read through a null-conditional.
                var maxKills = history.MaxBy(o => o.Deathblows);
                var sumKills = history.Sum(o => o.Deathblows);
                // A zero or negative sum yields 0, so an empty history never divides by a total of
                // 0. The same guard repeats for damage, healing, damage taken and crowd control.
                var averageKills = sumKills <= 0 ? 0 : sumKills / total;

                var maxDamage = history.MaxBy(o => o.DamageDealt);
                var sumDamage = history.Sum(o => o.DamageDealt);
                var averageDamage = sumDamage <= 0 ? 0 : sumDamage / total;

                var maxHeal = history.MaxBy(o => o.Healed);
                var sumHeal = history.Sum(o => o.Healed);
                var averageHeal = sumHeal <= 0 ? 0 : sumHeal / total;

                var maxTaken = history.MaxBy(o => o.DamageTaken);
                var sumTaken = history.Sum(o => o.DamageTaken);
                var averageTaken = sumTaken <= 0 ? 0 : sumTaken / total;

                var maxCc = history.MaxBy(o => o.Cc);
                var sumCc = history.Sum(o => o.Cc);
                var averageCc = sumCc <= 0 ? 0 : sumCc / total;

                // The "00:" prefix makes a minutes:seconds value such as "12:34" parse as 0 hours,
                // 12 minutes, 34 seconds. A value that fails to parse leaves the TimeSpan at zero,
                // so it adds nothing to the sum.
                var sumDurationTicks = history.Sum(o =>
                {
                    TimeSpan.TryParse("00:" + o.ArenaDuration, out var duration);
                    return duration.Ticks;
                });

                var maxDuration = history.MaxBy(o =>
                {
                    TimeSpan.TryParse(o.ArenaDuration, out var duration);
                    return duration.Ticks;
                });

                // Example: two matches of "10:00" and "12:00" sum to 22 minutes. Divided by 2 that
                // is 11 minutes, which the mm\:ss format below prints as "11:00"; any hours part
                // is not shown by that format.
                var averageDuration = sumDurationTicks <= 0
                    ? TimeSpan.Zero
                    : TimeSpan.FromTicks(sumDurationTicks / total);

                // Every figure is turned into a string here, so the bound model holds display text
                // only. Each Max…Class field names the class played in the match that set the
                // matching maximum.
                return new ScoreboardAverageItemModel
                {
                    AverageWinrate = $"{winRate:P}",
                    AverageKills = averageKills.ToString(),
                    MaxKills = maxKills?.Deathblows.ToString(),
                    AverageTaken = averageTaken.ToString(),
                    MaxTaken = maxTaken?.DamageTaken.ToString(),
                    AverageDuration = averageDuration.ToString("mm\\:ss"),
                    MaxDuration = maxDuration?.ArenaDuration,
                    AverageHeal = averageHeal.ToString(),
                    MaxHeal = maxHeal?.Healed.ToString(),
                    AverageDamage = averageDamage.ToString(),
                    MaxDamage = maxDamage?.DamageDealt.ToString(),
                    AverageCc = averageCc.ToString(),
                    MaxCc = maxCc?.Cc.ToString(),
                    MaxKillClass = maxKills?.ResolvedClass,
                    MaxDamageClass = maxDamage?.ResolvedClass,
                    MaxHealClass = maxHeal?.ResolvedClass,
                    MaxDurationClass = maxDuration?.ResolvedClass,
                    MaxCcClass = maxCc?.ResolvedClass,
                    MaxTakenClass = maxTaken?.ResolvedClass
                };
            }
            catch (Exception)
            {
                // Any failure while aggregating gives null rather than an exception out of a
                // getter, so the bound averages panel simply shows nothing.
                return null;
            }
        }
    }

    public AvalonCaptainItemModel? CaptainStats
    {
        get => _proCaptainStats;
        set
        {
            if (Equals(value, _proCaptainStats)) return;

            _proCaptainStats = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Shared by every player-scoped load. ChangeUser cancels it and puts a fresh source in its
    /// place, so work started for a previous player can notice it is stale.
    /// </summary>
    private CancellationTokenSource _userRefreshCancellationTokenSource = new();

    public ProfileViewModel(LoginService loginService, ChatService chatService)
    {
        // Assigned through the property so its setter attaches the handler that refreshes the
        // game-history view whenever IsShowingOnlyVideo changes.
        ScoreboardColumnOptions = new ScoreboardColumnOptions();
        
        RecentGameHistoryCollectionViewSource.Source = RecentGameHistory;
        // Items are accepted by default. Only when the only-video option is on is a row kept, and
        // then only if it has a non-blank video id.
        RecentGameHistoryCollectionViewSource.Filter += (_, e) =>
        {
            if (e.Item is not LegacyScoreboardItemModel item) return;

            if (ScoreboardColumnOptions.IsShowingOnlyVideo) e.Accepted = !string.IsNullOrWhiteSpace(item.TwitchVideoId);
        };

        // Any change to the overview's range or group-size options reloads the overview list; see
        // ProfileSearchFilterOptionsOnPropertyChanged.
        ProfileSearchFilterOptions.PropertyChanged += ProfileSearchFilterOptionsOnPropertyChanged;

        OverviewCollectionViewSource.Source = OverviewItems;
        OverviewCollectionViewSource.Filter += OverviewCollectionViewSourceOnFilter;

        LoginService = loginService;
        ChatService = chatService;

        // Started without awaiting, and only after LoginService is assigned, because the overview
        // request needs its web client. SelectedUser is still null here, so the null assignment
        // inside does not trigger ChangeUser.
        _ = CmdOpenOverviewCommand();

        // Builds one check-box model per enum value, ordered by realm and then by name. Each
        // item's PropertyChanged is hooked so that checking or unchecking a class can mark the
        // filter dirty and refresh the checked-only view.
        var enumClasses = System.Enum.GetValues(typeof(EAvalonValidClassBans)).OfType<EAvalonValidClassBans>()
            .Select(o =>
            {
                var item = new ClassCompositeItemModel { Class = o };
                item.PropertyChanged += ClassCompositeItemModelOnPropertyChanged;

                return item;
            }).OrderBy(model => model.Realm).ThenBy(o => o.ToString()).ToList();

        SelectedClassFilters.AddRange(enumClasses);

        // Two view sources wrap the same SelectedClassFilters list, grouped by realm and sorted by
        // class name. This one shows every class, while the second one below adds a filter that
        // keeps only checked classes.
        var newClassesClassFilterCollectionViewSource = new CollectionViewSource
        {
            Source = SelectedClassFilters,
            GroupDescriptions = { new PropertyGroupDescription("Realm") },
            SortDescriptions = { new SortDescription("ClassString", ListSortDirection.Ascending) }
        };

        ClassFilterCollectionViewSource = newClassesClassFilterCollectionViewSource;

        var newCheckedClassFilterCollectionViewSource = new CollectionViewSource
        {
            Source = SelectedClassFilters,
            GroupDescriptions = { new PropertyGroupDescription("Realm") },
            SortDescriptions = { new SortDescription("ClassString", ListSortDirection.Ascending) }
        };

        CheckedClassFilterCollectionViewSource = newCheckedClassFilterCollectionViewSource;
        CheckedClassFilterCollectionViewSource.Filter += CheckedClassFilterCollectionViewSourceOnFilter;

        // Peer and foe views start sorted by Name ascending, matching the initial
        // IsOrderingFilterListByName value; each also gets a text filter driven by FilterPeersText
        // or FilterFoesText.
        var peerCvs = new CollectionViewSource { Source = PeerSearchList };
        peerCvs.SortDescriptions.Add(new SortDescription
        {
            PropertyName = "Name",
            Direction = ListSortDirection.Ascending
        });

        PeerPlayerListViewSource = peerCvs;
        PeerPlayerListViewSource.Filter += PeerPlayerListViewSourceOnFilter;

        var foeCvs = new CollectionViewSource { Source = FoeSearchList };
        foeCvs.SortDescriptions.Add(new SortDescription
        {
            PropertyName = "Name",
            Direction = ListSortDirection.Ascending
        });

        FoePlayerListViewSource = foeCvs;
        FoePlayerListViewSource.Filter += FoePlayerListViewSourceOnFilter;
    }
    
    public ICommand OverviewCommand => OpenOverviewCommand;
   
    /// <summary>
    /// Always reports true, and assignments are ignored.
    /// </summary>
    public bool IsBackVisible {
        get => true;
        set { }
    }

    public bool IsOverviewButtonVisible
    {
        get => _proIsOverviewButtonVisible;
        set
        {
            if (value == _proIsOverviewButtonVisible) return;
            _proIsOverviewButtonVisible = value;
            OnPropertyChanged();
        }
    }

    public int CcCount
    {
        get
        {
            // Returns 0 when there is no role information, no occurrence map, or no entry for the
            // role. The other role counts below follow the same lookup inside a try that also
            // falls back to 0.
            if (RoleInformation?.RolesOccurrence?.TryGetValue(EDraftRole.CrowdControl, out var result) ?? false)
                return result;

            return 0;
        }
    }

    public ChatService ChatService { get; }

    public CollectionViewSource CheckedClassFilterCollectionViewSource
    {
        get => _proCheckedClassFilterCollectionViewSource;
        set
        {
            if (Equals(value, _proCheckedClassFilterCollectionViewSource)) return;
            _proCheckedClassFilterCollectionViewSource = value;
            OnPropertyChanged();
        }
    }

    public int ClassDataSearchIndex
    {
        get => _proClassDataSearchIndex;
        set
        {
            if (value == _proClassDataSearchIndex) return;
            _proClassDataSearchIndex = value;
            OnPropertyChanged();
            // Changing the depth index reloads only the class table, under the current player's
            // token, and does not await the load.
            _ = UpdateClassData(_userRefreshCancellationTokenSource.Token);
        }
    }

    public CollectionViewSource ClassFilterCollectionViewSource
    {
        get => _proClassFilterCollectionViewSource;
        set
        {
            if (Equals(value, _proClassFilterCollectionViewSource)) return;
            _proClassFilterCollectionViewSource = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<ArenaClassInformationItemModel> ClassPlayedData
    {
        get => _proClassPlayedData;
        set
        {
            if (Equals(value, _proClassPlayedData)) return;
            _proClassPlayedData = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand ClearFoesFilterCommand =>
        _clearFoesFilterCommand ??= new(async () => await CmdClearFoesFilterCommand());

    public DelegateCommand ClearGroupSizeFilterCommand =>
        _clearGroupSizeFilterCommand ??= new(async () => await CmdClearGroupSizeFilterCommand());

    public DelegateCommand ClearPeersFilterCommand =>
        _clearPeersFilterCommand ??= new(async () => await CmdClearPeersFilterCommand());

    /// <summary>
    /// Can execute only while at least one class is checked. ObservesProperty reacts only when the
    /// collection property itself is replaced, so item check changes re-raise CanExecuteChanged in
    /// ClassCompositeItemModelOnPropertyChanged.
    /// </summary>
    public DelegateCommand ClearSelectedClassFilterCommand =>
        _clearSelectedClassFilterCommand ??=
            new DelegateCommand(async () => await CmdClearSelectedClassFilterCommand(),
                () => SelectedClassFilters.Any(o => o.IsChecked)).ObservesProperty(() => SelectedClassFilters);

    public DelegateCommand<object> CopyProfileLinkExternalCommand =>
        _copyProfileLinkExternalCommand ??= new(async o => await CmdCopyProfileLinkExternalCommand(o));

    public ObservableCollection<LegacyScoreboardItemModel> DetailedMatchEntries
    {
        get => _proDetailedMatchEntries;
        set
        {
            if (Equals(value, _proDetailedMatchEntries)) return;

            _proDetailedMatchEntries = value;
            OnPropertyChanged();
        }
    }

    public int DpsCount
    {
        get
        {
            try
            {
                if (RoleInformation?.RolesOccurrence?.TryGetValue(EDraftRole.DPS, out var result) ?? false)
                    return result;
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }
    }


    public DelegateCommand EnableTextSortingCommand =>
        _enableTextSortingCommand ??= new(async () => await EnableTextSort());

    public DelegateCommand EnableTotalGameSortCommand =>
        _enableTotalGameSortCommand ??= new(async () => await CmdEnableTotalGameSortCommand());

    public string FilterFoesText
    {
        get => _proFilterFoesText;
        set
        {
            if (value == _proFilterFoesText) return;
            _proFilterFoesText = value;
            OnPropertyChanged();
            // Only re-filters the already-loaded foe search list; no request is made.
            ControlUtil.RefreshView(FoePlayerListViewSource);
        }
    }

    public int FilterGroupSize
    {
        get => _proFilterGroupSize;
        set
        {
            if (value == _proFilterGroupSize) return;
            _proFilterGroupSize = value;
            OnPropertyChanged();
            // Changes made while the group-size popup is open only set the dirty flag, and the
            // reload runs when IsFilterGroupSizeOpen becomes false. Changes made with the popup
            // closed do not set the flag.
            if (IsFilterGroupSizeOpen) _hasGroupSizeChanges = true;
            OnPropertyChanged(nameof(IsDefaultFilters));
        }
    }

    public ENumberMatchType FilterGroupType
    {
        get => _proFilterGroupType;
        set
        {
            if (value == _proFilterGroupType) return;
            _proFilterGroupType = value;
            OnPropertyChanged();
            if (IsFilterGroupSizeOpen) _hasGroupSizeChanges = true;
            OnPropertyChanged(nameof(IsDefaultFilters));
        }
    }


    public string FilterPeersText
    {
        get => _proFilterPeersText;
        set
        {
            if (value == _proFilterPeersText) return;
            _proFilterPeersText = value;
            OnPropertyChanged();
            ControlUtil.RefreshView(PeerPlayerListViewSource);
        }
    }


    /// <summary>
    /// The "d" format gives a short date in the current culture; a missing stats object or a
    /// missing first match shows "-".
    /// </summary>
    public string FirstMatch => ProfileStats?.FirstMatch?.ToString("d") ?? "-";


    public CollectionViewSource FoePlayerListViewSource
    {
        get => _proFoePlayerListViewSource;
        set
        {
            if (Equals(value, _proFoePlayerListViewSource)) return;
            _proFoePlayerListViewSource = value;
            OnPropertyChanged();
        }
    }

    public int FoeSearchIndex
    {
        get => _proFoeSearchIndex;
        set
        {
            if (value == _proFoeSearchIndex) return;
            _proFoeSearchIndex = value;
            OnPropertyChanged();
            // Reloads the foe table at the new depth for the current player; the depth mapping is
            // in UpdateFoeData.
            _ = UpdateFoeData(_userRefreshCancellationTokenSource.Token);
        }
    }

    public ObservableCollection<FoeDataItemModel> GetFoeData
    {
        get => _proGetFoeData;
        set
        {
            if (Equals(value, _proGetFoeData)) return;
            _proGetFoeData = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<PeerDataItemModel> GetPeerData
    {
        get => _proGetPeerData;
        set
        {
            if (Equals(value, _proGetPeerData)) return;
            _proGetPeerData = value;
            OnPropertyChanged();
        }
    }

    public bool IsCcRole
    {
        get => _proIsCcRole;
        set => SetField(ref _proIsCcRole, value);
    }

    public bool IsClassFilterOptionsOpen
    {
        get => _proIsClassFilterOpen;
        set
        {
            if (value == _proIsClassFilterOpen) return;
            _proIsClassFilterOpen = value;
            OnPropertyChanged();

            // Closing the class popup reloads scoreboards only if a class was checked or unchecked
            // while it was open. Clearing the flag first stops a second close from repeating the
            // reload.
            if (!value && _hasClassFilterChanges)
            {
                _hasClassFilterChanges = false;
                _ = CmdRefreshScoreboards();
            }
        }
    }

    private bool _hasClassFilterChanges;

    /// <summary>
    /// True only when every scoreboard filter is at its default: any date, any result, group size 0
    /// with type Total, no peers, no foes and no checked class. Each filter change raises this
    /// property so the bound clear indicator follows.
    /// </summary>
    public bool IsDefaultFilters => (SelectedDateFilter == ESearchRangeType.Any) &&
                                    (SelectedResultFilter == EScoreboardResultFilter.Any) &&
                                    (FilterGroupSize == 0) &&
                                    (FilterGroupSize == 0) &&
                                    FilterGroupType == ENumberMatchType.Total &&
                                    SelectedPeersFilter.Count == 0 && SelectedFoesFilter.Count == 0 &&
                                    !SelectedClassFilters.Any(o => o.IsChecked);

    public bool IsDpsRole
    {
        get => _proIsDpsRole;
        set => SetField(ref _proIsDpsRole, value);
    }

    public bool IsFilterGroupSizeOpen
    {
        get => _proIsFilterGroupSizeOpen;
        set
        {
            if (value == _proIsFilterGroupSizeOpen) return;
            _proIsFilterGroupSizeOpen = value;
            OnPropertyChanged();

            // The reload on close also resets the paging cursor, because a different group size
            // gives a different match list and the old lowest match id no longer applies.
            if (!value && _hasGroupSizeChanges)
            {
                _hasGroupSizeChanges = false;
                PaginationMatchId = -1;
                _ = CmdRefreshScoreboards();
            }
        }
    }

    public bool IsLoading
    {
        get => _proIsLoading;
        set
        {
            if (value == _proIsLoading) return;
            _proIsLoading = value;
            OnPropertyChanged();
        }
    }

    public bool IsLoadingHoverStats
    {
        get => _proIsLoadingHoverStats;
        set
        {
            if (value == _proIsLoadingHoverStats) return;
            _proIsLoadingHoverStats = value;
            OnPropertyChanged();
        }
    }

    public bool IsLoadingOverview
    {
        get => _isLoadingOverview;
        set
        {
            if (value == _isLoadingOverview) return;
            _isLoadingOverview = value;
            OnPropertyChanged();
        }
    }

    public bool IsMainSupportRole
    {
        get => _proIsMainSupportRole;
        set => SetField(ref _proIsMainSupportRole, value);
    }

    public bool IsMatchDetailsVisible
    {
        get => _proIsMatchDetailsVisible;
        set
        {
            if (value == _proIsMatchDetailsVisible) return;
            _proIsMatchDetailsVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsNukerRole
    {
        get => _proIsNukerRole;
        set => SetField(ref _proIsNukerRole, value);
    }

    public bool IsOrderingFilterListByName
    {
        get => _proIsOrderingFilterListByName;
        set
        {
            if (value == _proIsOrderingFilterListByName) return;
            _proIsOrderingFilterListByName = value;
            OnPropertyChanged();
            UpdateListFilter();
        }
    }

    /// <summary>
    /// Overview mode is simply "no player selected". Several commands branch on this to edit either
    /// the overview options or the profile filters.
    /// </summary>
    public bool IsOverview => SelectedUser == null;

    public bool IsPopupVisible
    {
        get => _proIsPopupVisible;
        set
        {
            if (value == _proIsPopupVisible) return;
            _proIsPopupVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsSearchingMatchId
    {
        get => _proIsSearchingMatchId;
        set
        {
            if (value == _proIsSearchingMatchId) return;
            _proIsSearchingMatchId = value;
            OnPropertyChanged();
        }
    }

    public bool IsSecondarySupportRole
    {
        get => _proIsSecondarySupportRole;
        set => SetField(ref _proIsSecondarySupportRole, value);
    }

    public bool IsTankRole
    {
        get => _proIsTankRole;
        set => SetField(ref _proIsTankRole, value);
    }

    public DelegateCommand<object> LoadAdvancedStatsCommand =>
        _loadAdvancedStatsCommand ??= new(async o => await CmdLoadAdvancedStatsCommand(o));

    public DelegateCommand<object> LoadClassOverviewCommand =>
        _loadClassOverviewCommand ??= new(async o => await CmdLoadClassOverviewCommand(o));

    public DelegateCommand<object> LoadMatchHistoryCommand =>
        _loadMatchHistoryCommand ??= new(async o => await CmdLoadMatchHistoryCommand(o));

    public DelegateCommand<object> LoadProfileCommand =>
        _loadProfileCommand ??= new(async o => await CmdLoadProfileCommand(o));

    /// <summary>
    /// Enabled only when a game is selected and that game has a non-blank video id.
    /// ObservesProperty re-queries this whenever SelectedGameHistory is raised.
    /// </summary>
    public DelegateCommand<object> LoadTwitchReplayCommand =>
        _loadTwitchReplayCommand ??=
            new DelegateCommand<object>(async o => await CmdLoadTwitchReplayCommand(o),
                    o => SelectedGameHistory is not null && !string.IsNullOrWhiteSpace(SelectedGameHistory.TwitchVideoId))
                .ObservesProperty(() => SelectedGameHistory);

    public DelegateCommand<object> LoadTwitchReplayMatchIdCommand =>
        _loadTwitchReplayMatchIdCommand ??= new(async o => await CmdLoadTwitchReplayMatchIdCommand(o));

    public LoginService LoginService { get; }
    
    public int MainSupportCount
    {
        get
        {
            try
            {
                if (RoleInformation?.RolesOccurrence?.TryGetValue(EDraftRole.MainSupport, out var result) ?? false)
                    return result;
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }
    }

    /// <summary>
    /// Reads a static current instance held by MainWindowViewModel; nothing here assigns it.
    /// </summary>
    public MainWindowViewModel MainWindowViewModel => MainWindowViewModel.CurrentMainWindowViewModel;

    public int? MatchFilterId
    {
        get => _proMatchFilterID;
        set
        {
            if (value == _proMatchFilterID) return;
            _proMatchFilterID = value;
            OnPropertyChanged();
        }
    }

    public int NukerCount
    {
        get
        {
            try
            {
                if (RoleInformation?.RolesOccurrence?.TryGetValue(EDraftRole.Nuker, out var result) ?? false)
                    return result;
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }
    }

    public DelegateCommand OpenOverviewCommand =>
        _openOverviewCommand ??= new(async () => await CmdOpenOverviewCommand());

    public DelegateCommand<object> OpenProfileLinkExternalCommand =>
        _openProfileLinkExternalCommand ??= new(async o => await CmdOpenProfileLinkExternalCommand(o));

    public string OverviewFilterText
    {
        get => _proOverviewFilterText;
        set
        {
            if (value == _proOverviewFilterText) return;
            _proOverviewFilterText = value;
            OnPropertyChanged();
            ControlUtil.RefreshView(OverviewCollectionViewSource);
        }
    }

    public int PaginationMatchId
    {
        get => _proPaginationMatchId;
        set
        {
            if (value == _proPaginationMatchId) return;
            _proPaginationMatchId = value;
            OnPropertyChanged();
        }
    }

    public CollectionViewSource PeerPlayerListViewSource
    {
        get => _proPeerPlayerListViewSource;
        set
        {
            if (Equals(value, _proPeerPlayerListViewSource)) return;
            _proPeerPlayerListViewSource = value;
            OnPropertyChanged();
        }
    }


    public int PeerSearchIndex
    {
        get => _proPeerSearchIndex;
        set
        {
            if (value == _proPeerSearchIndex) return;
            _proPeerSearchIndex = value;
            OnPropertyChanged();
            _ = UpdatePeerData(_userRefreshCancellationTokenSource.Token);
        }
    }

    public object PopupItem
    {
        get => _proPopupItem;
        set
        {
            if (Equals(value, _proPopupItem)) return;

            _proPopupItem = value;
            OnPropertyChanged();
        }
    }

    public AvalonProfileStats? ProfileStats
    {
        get => _proProfileStats;
        set
        {
            if (Equals(value, _proProfileStats)) return;
            _proProfileStats = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(FirstMatch));
        }
    }

    /// <summary>
    /// Reads the token source at execution time, so a refresh started by this command is cancelled
    /// by the next player change.
    /// </summary>
    public DelegateCommand RefreshAllCommand =>
        _refreshAllCommand ??= new(async () =>
            await CmdRefreshAllCommand(false, _userRefreshCancellationTokenSource.Token));

    public DelegateCommand RefreshScoreboards =>
        _refreshScoreboards ??= new(async () => await CmdRefreshScoreboards());

    public DelegateCommand ResetColumnConfigurationCommand =>
        _resetColumnConfigurationCommand ??= new(async () => await CmdResetColumnConfigurationCommand());

    public ClassRoleInformation? RoleInformation
    {
        get => _proRoleInformation;
        set
        {
            // The follow-up work runs only when the value actually changed. The three roles with
            // the highest occurrence counts are flagged. Example: Tank 5, DPS 3, Nuker 3,
            // CrowdControl 1 flags Tank, DPS and Nuker. With no information the list is empty and
            // every flag turns off.
            if (SetField(ref _proRoleInformation, value))
            {
                var list = value?.RolesOccurrence
                    ?.OrderByDescending(o => o.Value)
                    .Take(3).ToList() ?? new List<KeyValuePair<EDraftRole, int>>();

                IsMainSupportRole =
                    list.Any(o => o.Key == EDraftRole.MainSupport);
                IsCcRole = list.Any(o => o.Key == EDraftRole.CrowdControl);
                IsDpsRole = list.Any(o => o.Key == EDraftRole.DPS);
                IsNukerRole = list.Any(o => o.Key == EDraftRole.Nuker);
                IsSecondarySupportRole =
                    list.Any(o => o.Key == EDraftRole.SecondarySupport);
                IsTankRole = list.Any(o => o.Key == EDraftRole.Tank);
                // The count properties are computed from RoleInformation and have no setters, so
                // they must be raised by hand here.
                OnPropertyChanged(nameof(TankCount));
                OnPropertyChanged(nameof(DpsCount));
                OnPropertyChanged(nameof(NukerCount));
                OnPropertyChanged(nameof(CcCount));
                OnPropertyChanged(nameof(SecondarySupportCount));
                OnPropertyChanged(nameof(MainSupportCount));
                OnPropertyChanged(nameof(TotalRoleCount));
            }
        }
    }
    
    public ScoreboardColumnOptions ScoreboardColumnOptions
    {
        get => _scoreboardColumnOptions;
        set
        {
            // Only the only-video option affects which history rows pass the filter, so the view
            // is refreshed for that property alone.
            void TrackColumnSettingChanges(object? sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(ScoreboardColumnOptions.IsShowingOnlyVideo))
                {
                    _ = ControlUtil.RefreshView(RecentGameHistoryCollectionViewSource);
                }
            }

            // The handler is removed from the incoming instance first, so assigning the same
            // instance again cannot attach it twice. It is attached only when SetField reports a
            // real change.
            value.PropertyChanged -= TrackColumnSettingChanges;

            if (SetField(ref _scoreboardColumnOptions, value))
            {
                _scoreboardColumnOptions.PropertyChanged += TrackColumnSettingChanges;
            }
        }
    }

    public int SecondarySupportCount
    {
        get
        {
            try
            {
                if (RoleInformation?.RolesOccurrence?.TryGetValue(EDraftRole.SecondarySupport, out var result) ??
                    false)
                    return result;
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }
    }
    


    public ArenaClassInformationItemModel? SelectedClass
    {
        get => _proSelectedClass;
        set
        {
            if (Equals(value, _proSelectedClass)) return;

            _proSelectedClass = value;
            OnPropertyChanged();
        }
    }

    public ESearchRangeType SelectedDateFilter
    {
        get => _proSelectedDateFilter;
        set
        {
            if (value == _proSelectedDateFilter) return;
            _proSelectedDateFilter = value;
            OnPropertyChanged();
            // A new date range reloads the first page at once, under the current player's token,
            // without awaiting. Unlike the group-size filter, it does not wait for a popup to
            // close.
            _ = CmdRefreshScoreboards(false, _userRefreshCancellationTokenSource.Token);
            OnPropertyChanged(nameof(IsDefaultFilters));
        }
    }

    public FoeDataItemModel? SelectedFoe
    {
        get => _proSelectedFoe;
        set
        {
            if (Equals(value, _proSelectedFoe)) return;

            _proSelectedFoe = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<ClassCompositeItemModel> SelectedClassFilters { get; set; } =
        new();

    public LegacyScoreboardItemModel? SelectedGameHistory
    {
        get => _proSelectedGameHistory;
        set
        {
            if (Equals(value, _proSelectedGameHistory)) return;

            _proSelectedGameHistory = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<string> SelectedFoesFilter { get; set; } = new();

    public ObservableCollection<string> SelectedPeersFilter { get; set; } = new();

    public PeerDataItemModel? SelectedPeer
    {
        get => _proSelectedPeer;
        set
        {
            if (Equals(value, _proSelectedPeer)) return;

            _proSelectedPeer = value;
            OnPropertyChanged();
        }
    }

    public EScoreboardResultFilter SelectedResultFilter
    {
        get => _proSelectedResultFilter;
        set
        {
            if (value == _proSelectedResultFilter) return;
            _proSelectedResultFilter = value;
            OnPropertyChanged();
            // Same immediate first-page reload as the date filter.
            _ = CmdRefreshScoreboards(false, _userRefreshCancellationTokenSource.Token);
            OnPropertyChanged(nameof(IsDefaultFilters));
        }
    }

    public int SelectedTabIndex
    {
        get => _selectedTabIndex;
        set => SetField(ref _selectedTabIndex, value);
    }

    private UserItemModel? _selectedUser;

    public UserItemModel? SelectedUser
    {
        get => _selectedUser;

        set
        {
            if (Equals(value, _selectedUser)) return;

            // The setter does not write the field. ChangeUser does that synchronously before its
            // first await, so a read right after the assignment already returns the new player.
            _ = ChangeUser(value);
        }
    }

    /// <summary>
    /// The share call goes through TaskThrottle with a five-second window instead of being invoked
    /// directly.
    /// </summary>
    public DelegateCommand<object> ShareProfileMatchCommand =>
        _shareProfileMatchCommand ??=
            new(async o => await TaskThrottle.Throttle(() => CmdShareProfileMatchCommand(o), TimeSpan.FromSeconds(5)));

    public int TankCount
    {
        get
        {
            try
            {
                if (RoleInformation?.RolesOccurrence?.TryGetValue(EDraftRole.Tank, out var result) ?? false)
                    return result;
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }
    }

    public DelegateCommand ToggleGroupSizeTypeCommand =>
        _toggleGroupSizeTypeCommand ??= new(async () => await CmdToggleGroupSizeTypeCommand());

    public int TotalRoleCount
    {
        get
        {
            try
            {
                // Reports the highest single role count, not a sum. Max throws on an empty
                // occurrence map, and the catch turns that case into 0.
                return RoleInformation?.RolesOccurrence?.Values.Max() ?? 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// WinPercentage runs from 0 to 100, so it is divided by 100 before the P format. Example: 30
    /// wins in 50 games gives 60, then 0.6, then a 60 percent string. No wins gives "0%", and no
    /// class information gives "-".
    /// </summary>
    public string TotalWinPercentage =>
        ArenaClassInformation?.ArenaPlayedInformation != null
        ? ArenaClassInformation.ArenaPlayedInformation.TotalWins > 0 ? $"{WinPercentage / 100:P}" : "0%"
        : "-";


    public ProfileView View { get; set; } = null!;

    /// <summary>
    /// Wins over games times 100. The cast to double keeps the fraction; without it, 30 / 50 would
    /// divide as whole numbers.
    /// </summary>
    public double WinPercentage => ArenaClassInformation?.ArenaPlayedInformation?.TotalWins > 0
        ? ArenaClassInformation.ArenaPlayedInformation.TotalWins /
          (double)ArenaClassInformation.ArenaPlayedInformation.TotalGames * 100
        : 0.0;

    public event PropertyChangedEventHandler? PropertyChanged;
    public ObservableCollection<LegacyScoreboardItemModel> RecentGameHistory { get; set; } = new();

    public CollectionViewSource RecentGameHistoryCollectionViewSource { get; set; } = new();
    
    public ObservableCollection<ProfileOverviewItemModel> OverviewItems { get; set; } = new();

    public CollectionViewSource OverviewCollectionViewSource { get; set; } = new();

    /// <summary>
    /// Filled by LoadHoverMatchHistory with every scoreboard row of one hovered match.
    /// </summary>
    public ObservableCollection<LegacyScoreboardItemModel> HoveveredDetailedMatchEntries { get; set; } = new();
    
    /// <summary>
    /// Full peer and foe lists for the filter pickers, filled by UpdatePlayerList. They are
    /// separate from the depth-limited tables in GetPeerData and GetFoeData.
    /// </summary>
    public ObservableCollection<PeerDataItemModel> PeerSearchList { get; set; } = new();
    
    public ObservableCollection<FoeDataItemModel> FoeSearchList { get; set; } = new();
    
    public ProfileSearchFilterOptions ProfileSearchFilterOptions { get; set; } = new ProfileSearchFilterOptions();

    public async Task CmdResetColumnConfigurationCommand()
    {
        // A fresh instance passed through the setter restores every column option and re-attaches
        // the only-video refresh handler.
        ScoreboardColumnOptions = new ScoreboardColumnOptions();
    }

    public async Task CmdOpenOverviewCommand(bool scroll = false)
    {
        // Re-entry guard: while one overview load runs, a further request, including one from an
        // option change, returns without loading.
        if (IsLoadingOverview) return;
        
        try
        {
            IsLoadingOverview = true;

            // Clearing the selection goes through the SelectedUser setter, so when a player was
            // open, ChangeUser cancels that player's loads.
            SelectedUser = null;
            using var cl = LoginService.GetDefaultWebAuthClient();

            var request = new GetPlayerOverview()
            {
                SearchRange = ProfileSearchFilterOptions.SearchRangeType,
                GroupSize = ProfileSearchFilterOptions.GroupSize,
                GroupSizeType = ProfileSearchFilterOptions.GroupSizeType,
            };

            // Scrolling asks for the next page from an offset equal to the rows already shown. A
            // plain reload empties the list first and starts again from the top.
            if (scroll)
            {
                request.Pagination = OverviewItems.Count;
            }
            else
            {
                OverviewItems.Clear();
            }
            
            var resp = await HttpUtil.Request<GetPlayerOverviewResponse>(cl, request);

            if (resp is not null)
            {
                foreach (var overviewItem in resp.OverviewItems)
                {
                    // ConvertTo is ServiceStack's property-by-name mapping from the response item
                    // to the bindable model.
                    var profileOverviewItemModel = overviewItem.ConvertTo<ProfileOverviewItemModel>();
                    
                    //Check for duplicates.
                    if (OverviewItems.All(o => o.Name != overviewItem.Name))
                    {
                        OverviewItems.Add(profileOverviewItemModel);
                    }
                }
            }
        }
        catch (Exception e)
        {
            _log?.Warn(e);
        }
        finally
        {
            IsLoadingOverview = false;
        }
    }
    
    public async Task CmdLoadMatchHistoryCommand(object obj)
    {
        // The parameter may be a number or a string; anything that is not an integer is ignored.
        if (int.TryParse(obj?.ToString(), out var matchId))
        {
            await View.LoadMatchHistory(matchId);
        }
    }

    public async Task CmdEnableTotalGameSortCommand()
    {
        IsOrderingFilterListByName = false;
    }

    public async Task EnableTextSort()
    {
        IsOrderingFilterListByName = true;
    }

    private void UpdateListFilter()
    {
        // Sort descriptions are cleared and replaced, not appended, so each view has exactly one
        // active sort: Name ascending, or TotalGames descending with the most-played first.
        PeerPlayerListViewSource.SortDescriptions.Clear();

        if (IsOrderingFilterListByName)
        {
            PeerPlayerListViewSource.SortDescriptions.Add(new SortDescription
            {
                PropertyName = "Name",
                Direction = ListSortDirection.Ascending
            });
        }
        else
        {
            PeerPlayerListViewSource.SortDescriptions.Add(new SortDescription
            {
                PropertyName = "TotalGames",
                Direction = ListSortDirection.Descending
            });
        }

        FoePlayerListViewSource.SortDescriptions.Clear();

        if (IsOrderingFilterListByName)
        {
            FoePlayerListViewSource.SortDescriptions.Add(new SortDescription
            {
                PropertyName = "Name",
                Direction = ListSortDirection.Ascending
            });
        }
        else
        {
            FoePlayerListViewSource.SortDescriptions.Add(new SortDescription
            {
                PropertyName = "TotalGames",
                Direction = ListSortDirection.Descending
            });
        }
    }

    public async Task CmdShareProfileMatchCommand(object obj)
    {
        try
        {
            var itemToShare = obj;

            // Picks what to share. An open match-details panel with a selected game wins, then the
            // selected player, and only otherwise the command parameter. In a player's profile the
            // parameter is therefore never used.
            if (SelectedGameHistory is not null && IsMatchDetailsVisible)
            {
                itemToShare = SelectedGameHistory;
            }
            else if (SelectedUser is not null)
            {
                itemToShare = SelectedUser;
            }

            var chatChannelItemModel = HomeViewModel.CurrentHomeViewModel.SelectedChannel;

            // A player is sent as a chat object whose action opens a profile, keyed by the
            // player's UserId.
            if (itemToShare is UserItemModel user)
            {
                var chatMessage = ChatService.GetChatMessage("", chatChannelItemModel, Guid.Empty);

                var uo = new UniqueChatObjectItemModel
                {
                    DisplayName = $"Profile {user.Name}",
                    Action = EChatMessageAction.OpenProfile, Id = 0, UniqueId = user.UserId, Index = 0
                };

                // The item model is mapped onto the wire type by matching property names before
                // being attached to the outgoing message.
                chatMessage.UniqueChatObject = uo.ConvertTo<ChatMessageObject>();

                ChatService.SendMessage(chatMessage, chatChannelItemModel);
            }
            else if (itemToShare is LegacyScoreboardItemModel item)
            {
                var chatMessage = ChatService.GetChatMessage("", chatChannelItemModel, Guid.Empty);

                UniqueChatObjectItemModel uo;

                // A match is shared with its id as Id and its row's UserId as UniqueId. N0 formats
                // the id with culture group separators, for example 1234567 becoming "1,234,567"
                // in an English culture.
                uo = new UniqueChatObjectItemModel
                {
                    DisplayName = $"Match #{item.MatchId.ToString("N0")}",
                    Action = EChatMessageAction.OpenScoreboard,
                    Id = item.MatchId,
                    UniqueId = item.UserId,
                    Index = 0
                };

                chatMessage.UniqueChatObject = uo.ConvertTo<ChatMessageObject>();

                ChatService.SendMessage(chatMessage, chatChannelItemModel);
            }
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    public async Task CmdClearGroupSizeFilterCommand()
    {
        // In overview mode the overview options change, and their PropertyChanged handler reloads
        // the overview list.
        if (IsOverview)
        {
            ProfileSearchFilterOptions.GroupSize = 0;
            ProfileSearchFilterOptions.GroupSizeType = ENumberMatchType.Total;
        }
        else
        {
            // In a profile these setters only mark group size dirty while its popup is open, so
            // the scoreboard reload happens when that popup closes.
            FilterGroupSize = 0;
            FilterGroupType = ENumberMatchType.Total;
            PaginationMatchId = -1;
        }
    }

    public async Task CmdToggleGroupSizeTypeCommand()
    {
        if (IsOverview)
        {
            // Cycles Total → Wins → Losses → Total, on the overview options in overview mode and
            // on the profile filter otherwise. Any other value is left as it is.
            switch (ProfileSearchFilterOptions.GroupSizeType)
            {
                case ENumberMatchType.Total:
                    ProfileSearchFilterOptions.GroupSizeType = ENumberMatchType.Wins;
                    break;
                case ENumberMatchType.Wins:
                    ProfileSearchFilterOptions.GroupSizeType = ENumberMatchType.Losses;
                    break;
                case ENumberMatchType.Losses:
                    ProfileSearchFilterOptions.GroupSizeType = ENumberMatchType.Total;
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (FilterGroupType)
            {
                case ENumberMatchType.Total:
                    FilterGroupType = ENumberMatchType.Wins;
                    break;
                case ENumberMatchType.Wins:
                    FilterGroupType = ENumberMatchType.Losses;
                    break;
                case ENumberMatchType.Losses:
                    FilterGroupType = ENumberMatchType.Total;
                    break;
            }
        }
    }


    public async Task CmdLoadTwitchReplayMatchIdCommand(object obj)
    {
        // Looks the match up by id and replays the first row of that match that carries a
        // non-blank video id; no matching row means nothing opens.
        if (int.TryParse(obj?.ToString(), out var result))
        {
            var resp = await HttpUtil.Request<GetScoreboardsByMatchIdResponse>(LoginService.GetDefaultWebAuthClient(),
                new GetScoreboardsByMatchId() { MatchId = result });

            if (resp is not null)
            {
                var matchSelectedResult = resp.Scoardboards?.FirstOrDefault(o => o.MatchId == result);

                if (matchSelectedResult is not null && !string.IsNullOrWhiteSpace(matchSelectedResult.TwitchVideoId))
                {
                    TryLoadReplayWeb(matchSelectedResult.TwitchVideoId, matchSelectedResult.MatchId);
                }
            }
        }
    }

    private static void TryLoadReplayWeb(string twitchVideoId, int matchId)
    {
        try
        {
            // With Left Ctrl held the replay page opens in the system browser through the shell.
            // Otherwise the URL is handed to the main control's video popout and the popout is
            // shown. Any failure is swallowed.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                Process.Start(new ProcessStartInfo($"https://{App.WelreniaWebsite}/replay.php?v={twitchVideoId}&m={matchId}")
                    { UseShellExecute = true, Verb = "open" });
            }
            else
            {
                MainControlViewModel.CurrentMainControlViewModel.IsVideoPopoutVisible = true;
                MainControlViewModel.CurrentMainControlViewModel.PopoutBrowserUrl =
                    $"https://{App.WelreniaWebsite}/replay/index.php?v={twitchVideoId}&m={matchId}";
            }
        }
        catch (Exception)
        {
        }
    }

    public async Task CmdLoadTwitchReplayCommand(object obj)
    {
        // The parameter only has to parse as an integer; the replay itself always comes from
        // SelectedGameHistory.
        if (int.TryParse(obj?.ToString(), out var result))
        {
            var matchSelectedResult = SelectedGameHistory;

            if (matchSelectedResult is not null && !string.IsNullOrWhiteSpace(matchSelectedResult.TwitchVideoId))
            {
                TryLoadReplayWeb(matchSelectedResult.TwitchVideoId, matchSelectedResult.MatchId);
            }
        }
    }

    public async Task CmdClearSelectedClassFilterCommand()
    {
        // Unchecking raises each item's handler, which refreshes the checked-only view. This
        // command then raises IsDefaultFilters and reloads the first page directly instead of
        // waiting for the popup to close.
        ClearCheckedClassFilter();
        OnPropertyChanged(nameof(IsDefaultFilters));
        await CmdRefreshScoreboards();
    }

    private void ClearCheckedClassFilter()
    {
        // ToList takes a snapshot of the checked items before any are unchecked, so the loop does
        // not enumerate the Where filter while its results are changing.
        foreach (var item in SelectedClassFilters.Where(o => o.IsChecked).ToList()) item.IsChecked = false;

        PaginationMatchId = -1;
    }

    public async Task CmdClearFoesFilterCommand()
    {
        // An already-empty filter returns without a reload. Otherwise the cursor is reset before
        // the first page is fetched again.
        if (SelectedFoesFilter.Any())
        {
            SelectedFoesFilter.Clear();
            OnPropertyChanged(nameof(IsDefaultFilters));
            PaginationMatchId = -1;
            await CmdRefreshScoreboards();
        }
    }

    public async Task CmdClearPeersFilterCommand()
    {
        if (SelectedPeersFilter.Any())
        {
            SelectedPeersFilter.Clear();
            OnPropertyChanged(nameof(IsDefaultFilters));
            PaginationMatchId = -1;
            await CmdRefreshScoreboards();
        }
    }

    public async Task CmdCopyProfileLinkExternalCommand(object obj)
    {
        try
        {
            // Same precedence as opening the link, but a selected game wins even when the
            // match-details panel is hidden.
            if (SelectedGameHistory is not null)
            {
                obj = SelectedGameHistory;
            }
            else if (SelectedUser is not null)
            {
                obj = SelectedUser;
            }

            if (obj is LegacyScoreboardItemModel item2)
            {
                var url =
                    $"https://{App.WelreniaWebsite}/avalon/stats?i={item2.MatchId}&p={SelectedUser?.ArenaNickname}";

                // With Left Ctrl held, a match link becomes the plain statistics page for that
                // match, without the player parameter.
                if (Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    url = $"https://{App.WelreniaWebsite}/statistics.php?i={item2.MatchId}";
                }

                // Clipboard access can fail when another process holds the clipboard; the
                // surrounding catch swallows that.
                Clipboard.SetText(url);
            }
            else if (obj is UserItemModel model)
            {
                Clipboard.SetText("https://" + App.WelreniaWebsite + "/profile.php?p=" + model?.ArenaNickname);
            }
        }
        catch (Exception)
        {
        }
    }

    public async Task CmdOpenProfileLinkExternalCommand(object obj)
    {
        // Same precedence as copying the link: a selected game, then the selected player, then the
        // parameter. Left Ctrl switches a match link to the statistics page.
        if (SelectedGameHistory is not null)
        {
            obj = SelectedGameHistory;
        }
        else if (SelectedUser is not null)
        {
            obj = SelectedUser;
        }

        if (obj is LegacyScoreboardItemModel item2)
        {
            var url =
                $"https://{App.WelreniaWebsite}/avalon/stats?i={item2.MatchId}&p={SelectedUser?.ArenaNickname}";

            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                url = $"https://{App.WelreniaWebsite}/statistics.php?i={item2.MatchId}";
            }

            Process.Start(
                new ProcessStartInfo(url)
                    { UseShellExecute = true, Verb = "open" });
        }
        else if (obj is UserItemModel model)
        {
            Process.Start(
                new ProcessStartInfo("https://" + App.WelreniaWebsite + "/profile.php?p=" + model?.ArenaNickname)
                    { UseShellExecute = true, Verb = "open" });
        }
    }

    public async Task CmdAddPeerFilterCommand(object obj)
    {
        var name = "";

        // Accepts a bare name, a peer row or a foe row, so a foe can also be added as a peer
        // filter.
        if (obj is string objStr)
        {
            name = objStr;
        }

        if (obj is PeerDataItemModel peer)
        {
            name = peer.Name;
        }
        else if (obj is FoeDataItemModel foe)
        {
            name = foe.Name;
        }

        // Blank names and exact ordinal duplicates are ignored. Example: with "Sample" already
        // present, "Sample" is skipped but "sample" is added. Each accepted name reloads the first
        // page.
        if (!string.IsNullOrWhiteSpace(name) && SelectedPeersFilter.All(o => o != name))
        {
            SelectedPeersFilter.Add(name);
            OnPropertyChanged(nameof(IsDefaultFilters));

            await CmdRefreshScoreboards();
        }
    }

    public async Task CmdAddClassFilterCommand(object obj)
    {
        if (obj is ArenaClassInformationItemModel classComposite)
        {
            // The class id is cast straight to the enum. Only a matching class that is not yet
            // checked is taken, so adding a class that is already checked does nothing and does
            // not reload.
            var arenaFilter = SelectedClassFilters.FirstOrDefault(o =>
                o.Class == (EAvalonValidClassBans)classComposite.ClassId && !o.IsChecked);

            if (arenaFilter != null)
            {
                arenaFilter.IsChecked = true;

                OnPropertyChanged(nameof(IsDefaultFilters));

                await CmdRefreshScoreboards();
            }
        }
    }

    public async Task CmdAddFoeFilterCommand(object obj)
    {
        var name = "";

        // Unlike the peer version, a bare string is not accepted here; only peer or foe rows
        // supply a name.
        if (obj is PeerDataItemModel peer)
        {
            name = peer.Name;
        }
        else if (obj is FoeDataItemModel foe)
        {
            name = foe.Name;
        }

        if (!string.IsNullOrWhiteSpace(name) && SelectedFoesFilter.All(o => o != name))
        {
            SelectedFoesFilter.Add(name);
            OnPropertyChanged(nameof(IsDefaultFilters));

            await CmdRefreshScoreboards();
        }
    }

    public async Task CmdLoadClassOverviewCommand(object obj)
    {
        try
        {
            if (obj is LegacyScoreboardItemModel legacy)
            {
                // Looks the player up in the group service, first by UserId when it is set and
                // then by nickname. A player found in neither place leaves the command doing
                // nothing.
                var user = legacy.UserId != Guid.Empty
                    ? GroupService.Instance.Users.FirstOrDefault(o => o.UserId == legacy.UserId)
                    : null;

                if (user is null)
                {
                    user = GroupService.Instance.Users.FirstOrDefault(o => o.ArenaNickname == legacy.PlayerName);
                }

                if (user is not null)
                {
                    // The class view model is resolved from the Unity container, and its view is
                    // driven on the dispatcher because these calls touch bound state.
                    var classViewModel = App.UnityContainer.Resolve<ClassViewModel>();

                    if (classViewModel is not null)
                    {
                        await Application.Current.Dispatcher.Invoke(async () =>
                        {
                            classViewModel.PreviouslyFiltered.Clear();
                            // Switches the home view to the tab at index 1 before setting the
                            // class filter.
                            HomeViewModel.CurrentHomeViewModel.SelectedHomeViewIndex = 1;

                            // The row's class text is matched to an ECharacterClass name and then
                            // cast through byte into the ban enum, which works only if both enums
                            // give a class the same number. No name match gives the default value,
                            // 0.
                            var model = System.Enum.GetValues(typeof(ECharacterClass)).OfType<ECharacterClass>()
                                .FirstOrDefault(o => o.ToString() == legacy.Class);

                            var draftSelectedClass =
                                (EAvalonValidClassBans)((byte)model);

                            classViewModel.View.SetFilteredClass(draftSelectedClass);

                            classViewModel.HandleCheckedChanged();
                            await classViewModel.RefreshDetailedView();
                        });
                    }
                }
            }
        }
        catch (Exception e)
        {
            _log?.Warn(e);
        }
    }


    public async Task CmdLoadProfileCommand(object obj)
    {
        try
        {
            UserItemModel? findUser = null;

            if (obj is string userName)
            {
                var culture = CultureInfo.CurrentCulture;
                var textinfo = culture.TextInfo;

                // Lower-casing before title-casing normalises any capitalisation, for example
                // "sAMPLE" becoming "Sample". A free-typed name becomes a legacy user with a newly
                // generated UserId.
                userName = textinfo.ToTitleCase(userName.ToLower());

                findUser = new UserItemModel { Name = userName, ArenaNickname = userName, IsLegacy = true, UserId = Guid.NewGuid() };
            }
            else if (obj is ProfileOverviewItemModel overviewItem)
            {
                // An overview row is used only when it already resolved to a user. The overview
                // text filter is cleared so the list is unfiltered when the overview is shown
                // again.
                findUser = overviewItem.ResolvedUser;
                
                if (findUser is null) return;
                
               OverviewFilterText = string.Empty;
            }
            else if (obj is LegacyScoreboardItemModel legacy)
            {
                // Resolves a scoreboard row by UserId, then by nickname, and finally builds a
                // legacy user from the player name, so a profile can always be opened.
                var user = legacy.UserId != Guid.Empty ? GroupService.Instance.Users.FirstOrDefault(o => o.UserId == legacy.UserId) : null;

                user ??= GroupService.Instance.Users.FirstOrDefault(o => o.ArenaNickname == legacy.PlayerName) ??
                         new UserItemModel
                         {
                             Name = legacy.PlayerName, ArenaNickname = legacy.PlayerName, IsLegacy = true,
                             UserId = Guid.NewGuid()
                         };

                findUser = user;
            }
            else if (obj is PeerDataItemModel peer)
            {
                var user = GroupService.Instance.Users.FirstOrDefault(o => o.ArenaNickname == peer.Name) ?? new UserItemModel
                {
                    ArenaNickname = peer.Name, Name = peer.Name, IsLegacy = true,
                    UserId = Guid.NewGuid()
                };

                findUser = user;
            }
            else if (obj is FoeDataItemModel foe)
            {
                var user = GroupService.Instance.Users.FirstOrDefault(o => o.ArenaNickname == foe.Name) ?? new UserItemModel
                {
                    ArenaNickname = foe.Name, Name = foe.Name, IsLegacy = true,
                    UserId = Guid.NewGuid()
                };

                findUser = user;
            }
            else if (obj is ArenaClassInformationItemModel arena)
            {
                // A class row adds a class filter to the current profile rather than opening a
                // profile.
                await CmdAddClassFilterCommand(arena);

                return;
            }

            if (findUser != null)
            {
                // Filters are reset before the player changes, so the ChangeUser that follows
                // loads the new player with default filters and cancels any reload the reset
                // itself started.
                await ResetFilters();

                SelectedUser = findUser;
            }
        }
        catch (Exception e)
        {
            _log?.Warn(e);
        }
    }

    private async Task ResetFilters()
    {
        try
        {
            // Runs on the dispatcher because these setters raise bound notifications and clear
            // bound collections. The date and result setters start their own scoreboard load
            // whenever their value changes, under the current user's token, so a ChangeUser that
            // follows cancels that load and starts its own.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ProfileStats = null;

                ArenaClassInformation = null;
                ClearCheckedClassFilter();
                SelectedPeersFilter.Clear();
                SelectedFoesFilter.Clear();
                SelectedDateFilter = ESearchRangeType.Any;
                SelectedResultFilter = EScoreboardResultFilter.Any;
                FilterGroupSize = 0;
                FilterGroupType = ENumberMatchType.Total;
                PaginationMatchId = -1;

                IsMatchDetailsVisible = false;


                OnPropertyChanged(nameof(IsDefaultFilters));
            });
        }
        catch (Exception)
        {
        }
    }

    public async Task CmdRefreshScoreboards(bool scroll = false, CancellationToken ct = default)
    {
        // A call made while a load is running returns at once without loading anything.
        if (IsLoading) return;

        try
        {
            // On cancellation the loading flag is cleared at once, so the guard above does not
            // block the new player's first load while the old request is still in flight.
            ct.Register(() =>
            {
                if (IsLoading)
                {
                    IsLoading = false;
                }
            });

            IsLoading = true;

            await Task.Run(async () =>
            {
                // The filter state and the player are captured at the start. originalUser is
                // compared again on the dispatcher, so rows fetched for one player are never
                // appended after the selection has moved on.
                var classList = SelectedClassFilters.Where(o => o.IsChecked).ToList()
                    .Select(o => (int)o.Class).ToList();
                
                var scoreboards = new GetScoreboardsResponse();
                var originalUser = SelectedUser;
                if (!string.IsNullOrWhiteSpace(originalUser?.ArenaNickname))
                {
                    using var cl = LoginService.GetDefaultWebAuthClient();

                    // Asks for at most 20 rows. A scroll sends the current cursor; any other load
                    // sends -1 for the newest page. Only-video and rating inclusion follow the
                    // column options.
                    scoreboards = await HttpUtil.Request<GetScoreboardsResponse>(cl, new GetScoreboards
                    {
                        ArenaNickname = originalUser.ArenaNickname,
                        Classes = classList,
                        Peers = SelectedPeersFilter.ToList(),
                        Foes = SelectedFoesFilter.ToList(),
                        HashedUserId = null,
                        ResultLimit = 20,
                        UserId = Guid.Empty,
                        Pagination = scroll ? PaginationMatchId : -1,
                        DateLimit = SelectedDateFilter,
                        MatchResultFilter = SelectedResultFilter,
                        IncludeBroadcastId = true,
                        GroupSize = FilterGroupSize,
                        GroupSizeType = FilterGroupType,
                        BroadcastResultsOnly = ScoreboardColumnOptions.IsShowingOnlyVideo,
                        IncludeRating = ScoreboardColumnOptions.IsShowingRating,
                    });
                }

                // Checked after the request returns, so a response for a replaced player is
                // discarded before it touches the cursor or the list.
                ct.ThrowIfCancellationRequested();

                if (scoreboards is { Success: true })
                {
                    // The next cursor is the lowest match id in this batch. Example: a page of ids
                    // 120 down to 101 sets 101, and the next scroll asks for matches before it. An
                    // empty scroll page keeps the last row's id; an empty first page resets to -1.
                    PaginationMatchId = (scoreboards.Scoardboards?.Count ?? 0) > 0
                        ? scoreboards.Scoardboards.Min(o => o.MatchId)
                        : scroll
                            ? RecentGameHistory.LastOrDefault()?.MatchId ?? -1
                            : -1;
                }

                // With no application dispatcher, for example during shutdown, there is nothing to
                // update and the method stops here.
                if (Application.Current?.Dispatcher is not { } currentDispatcher)
                    return;

                await currentDispatcher.Invoke(async () =>
                {
                    ct.ThrowIfCancellationRequested();

                    // A first-page load replaces the rows and a scroll appends to them. The clear
                    // happens even if the player has changed, so no stale rows stay visible.
                    if (!scroll)
                    {
                        RecentGameHistory.Clear();
                    }

                    if (object.Equals(SelectedUser, originalUser))
                    {
                        RecentGameHistory.AddRange(scoreboards?.Scoardboards?.Select(o =>
                                o.ConvertTo<LegacyScoreboardItemModel>()) ??
                            Array.Empty<LegacyScoreboardItemModel>());

                        // Averages has no backing field, so it is raised after the rows change to
                        // make the view recompute it.
                        OnPropertyChanged(nameof(Averages));
                    }

                    await ControlUtil.RefreshView(RecentGameHistoryCollectionViewSource);
                });
            });
        }
        catch (Exception e)
        {
            _log.Warn(e);
        }
        finally
        {
            IsLoading = false;
        }
    }

    private async Task UpdateFoeData(CancellationToken ct)
    {
        try
        {
            using var cl = LoginService.GetDefaultWebAuthClient();

            // Maps the selected index to a search depth: 0 → 25, 1 → 100, 2 → 250, 3 → null, any
            // other index → 0. Peer and class loads use the same table.
            var depth = FoeSearchIndex switch
            {
                0 => 25,
                1 => 100,
                2 => 250,
                3 => (int?)null,
                _ => 0
            };

            var resp = new GetFoeInformationResponse();

            if (!string.IsNullOrWhiteSpace(SelectedUser?.ArenaNickname))
            {
                resp = await HttpUtil.Request<GetFoeInformationResponse>(cl,
                    new GetFoeInformation { ArenaNickname = SelectedUser.ArenaNickname, MatchSearchDepth = depth });
            }

            if (resp != null)
            {
                // Rows are ordered by games played, wins plus losses, with the largest first.
                resp.FoeData = resp.FoeData?.OrderByDescending(o => o.Wins + o.Losses).ToList();
            }

            // Checked after the request so a late answer for a previous player does not replace
            // the table. The exception is swallowed by the catch below.
            ct.ThrowIfCancellationRequested();

            // A new collection is assigned, not the old one changed, so the setter raises a change
            // for the bound table. A null response gives an empty table.
            GetFoeData = new ObservableCollection<FoeDataItemModel>(resp?.FoeData?.ConvertTo<List<FoeDataItemModel>>() ??
                                                                    new List<FoeDataItemModel>());
        }
        catch (Exception e)
        {
        }
    }

    public async Task UpdatePlayerList(CancellationToken ct = default)
    {
        try
        {
            using var webCl = LoginService.GetDefaultWebAuthClient();

            // Requests the whole peer and foe lists with no depth limit. They only feed the filter
            // pickers, independent of the depth chosen for the tables.
            var name = SelectedUser?.ArenaNickname;
            var fullPeers = new GetPeerInfomrationResponse();
            var fullFoes = new GetFoeInformationResponse();

            if (!string.IsNullOrWhiteSpace(name))
            {
                var peers = await HttpUtil.Request<GetPeerInfomrationResponse>(webCl,
                    new GetPeerInfomration { ArenaNickname = name, MatchSearchDepth = null });

                fullPeers = peers;

                var foes = await HttpUtil.Request<GetFoeInformationResponse>(webCl,
                    new GetFoeInformation { ArenaNickname = name, MatchSearchDepth = null });

                fullFoes = foes;
            }

            // Both search lists are emptied and refilled on the dispatcher because they are
            // sources of bound CollectionViewSources.
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                FoeSearchList.Clear();

                FoeSearchList.AddRange(fullFoes?.FoeData?.Select(o => new FoeDataItemModel
                {
                    Losses = o.Losses,
                    Name = o.Name,
                    Wins = o.Wins
                }) ?? new List<FoeDataItemModel>());

                PeerSearchList.Clear();

                PeerSearchList.AddRange(fullPeers?.PeerData?.Select(o => new PeerDataItemModel
                {
                    Losses = o.Losses,
                    Name = o.Name,
                    Wins = o.Wins
                }) ?? new List<PeerDataItemModel>());
            });
        }
        catch (Exception)
        {
        }
    }

    private async Task UpdatePeerData(CancellationToken ct)
    {
        try
        {
            using var cl = LoginService.GetDefaultWebAuthClient();

            var depth = PeerSearchIndex switch
            {
                0 => 25,
                1 => 100,
                2 => 250,
                3 => (int?)null,
                _ => 0
            };

            var resp = new GetPeerInfomrationResponse();

            if (!string.IsNullOrWhiteSpace(SelectedUser?.ArenaNickname))
            {
                resp = await HttpUtil.Request<GetPeerInfomrationResponse>(cl,
                    new GetPeerInfomration
                    {
                        ArenaNickname = SelectedUser.ArenaNickname, MatchSearchDepth = depth
                    });
            }

            if (resp != null)
            {
                // This games-played order survives only as the tie order, because the final list
                // below is sorted again by win percentage and that sort is stable.
                resp.PeerData = resp.PeerData?.OrderByDescending(o => o.Wins + o.Losses).ToList();
            }

            ct.ThrowIfCancellationRequested();

            GetPeerData = new ObservableCollection<PeerDataItemModel>(resp?.PeerData
                ?.ConvertTo<List<PeerDataItemModel>>()
                ?.OrderByDescending(o => o.WinPercentage).ToList() ?? new List<PeerDataItemModel>());
        }
        catch (Exception e)
        {
        }
    }

    private async Task UpdateClassData(CancellationToken ct)
    {
        try
        {
            using var cl = LoginService.GetDefaultWebAuthClient();

            var depth = ClassDataSearchIndex switch
            {
                0 => 25,
                1 => 100,
                2 => 250,
                3 => (int?)null,
                _ => 0
            };

            // The player is captured once so the request uses the same nickname that passed the
            // blank check.
            var org = SelectedUser;
            var resp = new GetClassInformationResponse();
            if (!string.IsNullOrWhiteSpace(SelectedUser?.ArenaNickname))
            {
                resp = await HttpUtil.Request<GetClassInformationResponse>(cl,
                    new GetClassInformation { ArenaNickname = org!.ArenaNickname, ClassId = default, ResultLimit = depth });
            }

            ct.ThrowIfCancellationRequested();
            
            // Assigning through the property recomputes the top-three role flags and raises every
            // role count.
            RoleInformation = resp?.RoleInformation;

            // Class rows are shown from highest to lowest win percentage; a missing response or
            // class list gives an empty table.
            ClassPlayedData = new ObservableCollection<ArenaClassInformationItemModel>(resp?.ArenaPlayedInformation
                    ?.ArenaClasses
                    ?.ConvertTo<List<ArenaClassInformationItemModel>>()?.OrderByDescending(o => o.WinPercentage)
                    .ToList() ??
                new List<ArenaClassInformationItemModel>());
        }
        catch (Exception ex)
        {
        }
    }

    public async Task CmdLoadAdvancedStatsCommand(object obj)
    {
        if (obj is LegacyScoreboardItemModel legacy)
        {
            var main = MainControlViewModel.CurrentMainControlViewModel;
            // Switches the home view to the main control's home tab, then opens the match
            // statistics page in the main control's web popup.
            HomeViewModel.CurrentHomeViewModel.SelectedHomeViewItem = main.View.HomeTabItem;

            var url = $"https://{App.WelreniaWebsite}/statistics.php?i={legacy.MatchId}";

            main.OpenWebPopup(new Uri(url));
        }
    }

    public async Task CmdRefreshAllCommand(bool keepFilters = false, CancellationToken ct = default)
    {
        try
        {
            // Filters are reset unless the caller asks to keep them; ChangeUser passes its
            // keepFilters argument straight through.
            if (!keepFilters)
            {
                await ResetFilters();
            }

            // The loads run one after another under the same token. Most swallow their own errors,
            // but one escaping from UpdateClassInformation is caught here and ends the refresh.
            await CmdRefreshScoreboards(false, ct);

            await UpdateClassData(ct);

            await UpdatePeerData(ct);

            await UpdateFoeData(ct);

            await UpdateClassInformation(ct);
        }
        catch (Exception e)
        {
        }
    }

    private async Task UpdateClassInformation(CancellationToken ct)
    {
        // Has no catch of its own. Cancellation or request errors go to CmdRefreshAllCommand, its
        // caller, which swallows them.
        using var webCl = LoginService.GetDefaultWebAuthClient();

        var resp = new GetClassInformationResponse();

        ct.ThrowIfCancellationRequested();

        var nickname = SelectedUser?.ArenaNickname;
        if (!string.IsNullOrWhiteSpace(nickname))
        {
            resp = await HttpUtil.Request<GetClassInformationResponse>(webCl,
                new GetClassInformation
                {
                    ArenaNickname = nickname,
                    ClassId = null
                });
        }

        ct.ThrowIfCancellationRequested();

        // Assigned only if the token survived the request. The setter raises both win percentages,
        // and the profile stats request follows only after this check.
        ArenaClassInformation = resp;

        ct.ThrowIfCancellationRequested();

        var statsResponse = new GetProfileStatsResponse();

        if (!string.IsNullOrWhiteSpace(nickname))
        {
            statsResponse = await HttpUtil.Request<GetProfileStatsResponse>(webCl,
                new GetProfileStats { ArenaNickname = nickname });
        }

        ct.ThrowIfCancellationRequested();

        ProfileStats = statsResponse?.ProfileStats;
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns whether the value really changed, so setters such as RoleInformation and
    /// ScoreboardColumnOptions can run follow-up work only on a real change.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    #region Hover

    private CancellationTokenSource _hoverCancellationTokenSource = new();

    public async Task LoadHoverMatchHistory(int matchId)
    {
        try
        {
            IsLoadingHoverStats = true;

            // A new hover cancels the token source of the previous hover. The new source cancels
            // itself after 20,000 ms, so a response slower than that is dropped by the checks
            // below.
            _hoverCancellationTokenSource?.Cancel();

            _hoverCancellationTokenSource = new CancellationTokenSource(20_000);

            using var cl = LoginService.Instance.GetDefaultWebAuthClient();
            var req = new GetScoreboardsByMatchId
            {
                MatchId = matchId
            };

            var resp = await HttpUtil.Request<GetScoreboardsByMatchIdResponse>(cl, req);

            // Reads the field's current source, so the check uses whichever hover source is
            // current when the response arrives.
            _hoverCancellationTokenSource.Token.ThrowIfCancellationRequested();

            await Application.Current.Dispatcher.Invoke(async () =>
            {
                if (resp?.Scoardboards is not null)
                {
                    _hoverCancellationTokenSource.Token.ThrowIfCancellationRequested();

                    HoveveredDetailedMatchEntries.Clear();

                    // Rows are ordered with red-team rows first, so the two teams appear as
                    // consecutive groups.
                    var scoreboards = resp.Scoardboards.ConvertTo<List<LegacyScoreboardItemModel>>()
                        .OrderByDescending(o => o.IsRedTeam).ToList();

                    // When no game is selected, or a different match is selected, the first row of
                    // the hovered match becomes the selection; this also affects the replay
                    // command's can-execute.
                    if (SelectedGameHistory == null || SelectedGameHistory.MatchId != matchId)
                    {
                        var existing = scoreboards.FirstOrDefault();

                        if (existing is not null)
                        {
                            SelectedGameHistory = existing;
                        }
                    }

                    if (scoreboards != null)
                    {
                        // Only the first winning row is marked to show the victory badge, so the
                        // badge appears once per match and not on every winner.
                        var firstOrDefault = scoreboards.FirstOrDefault(o => o.Victory);

                        if (firstOrDefault != null)
                        {
                            firstOrDefault.IsShowingVictory = true;
                        }

                        HoveveredDetailedMatchEntries.AddRange(scoreboards);
                    }
                }
            });
        }
        catch (Exception e)
        {
            // ignored
        }
        finally
        {
            // Cleared in finally so the hover spinner stops on success, cancellation and failure
            // alike.
            IsLoadingHoverStats = false;
        }
    }

    #endregion

    public async Task ChangeUser(UserItemModel? userItemModel, bool keepFilters = false)
    {
        // Writes the field directly instead of using the SelectedUser setter, because that setter
        // calls this method and would otherwise recurse.
        _selectedUser = userItemModel;
        IsOverviewButtonVisible = _selectedUser is not null;
        OnPropertyChanged(nameof(SelectedUser));

        // Cancelling the old source stops in-flight loads for the previous player, and storing the
        // new one first means later filter changes use the new player's token.
        _userRefreshCancellationTokenSource?.Cancel();
        var currentToken = new CancellationTokenSource();
        _userRefreshCancellationTokenSource = currentToken;

        if (View != null)
        {
            View.SelectedUser = userItemModel;
        }

        // The full refresh, the search-list load and the captain stats load run together, and the
        // method completes only when all three have finished.
        await Task.WhenAll(
            CmdRefreshAllCommand(keepFilters, currentToken.Token),
            UpdatePlayerList(currentToken.Token),
            UpdatePlayerStats());
    }

    public async Task UpdatePlayerStats()
    {
        try
        {
            // Uses the plain auth client rather than the web auth client that every other request
            // here uses, and looks captain stats up by UserId rather than nickname.
            using var cl = LoginService?.GetDefaultAuthClient();

            if (cl is not null && this.SelectedUser is not null)
            {
                var statsResponse = await HttpUtil.Request<GetCaptainStatsResponse>(cl,
                    new GetCaptainStats { UserId = this.SelectedUser.UserId });

                CaptainStats = statsResponse?.Captain?.ConvertTo<AvalonCaptainItemModel>();
            }
        }
        catch (Exception e)
        {
        }
    }

    private bool _hasGroupSizeChanges;

    private void ProfileSearchFilterOptionsOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // Any of the three overview options reloads the overview from the top, without
            // scrolling; a reload is skipped while another overview load is running.
            case nameof(ProfileSearchFilterOptions.SearchRangeType):
            case nameof(ProfileSearchFilterOptions.GroupSizeType):
            case nameof(ProfileSearchFilterOptions.GroupSize):
                
                _ = CmdOpenOverviewCommand();
                break;
        }
    }

    private void OverviewCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is not ProfileOverviewItemModel item) return;

        var result = true;
        // A blank filter text accepts every row; otherwise the name must contain the text,
        // ignoring case.
        if (!string.IsNullOrWhiteSpace(OverviewFilterText))
        {
            result =  item.Name.Contains(OverviewFilterText, StringComparison.InvariantCultureIgnoreCase);
        }
        
        e.Accepted = result;
    }

    private void ClassCompositeItemModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ClassCompositeItemModel.IsChecked))
        {
            // While the class popup is open a change only marks the filter dirty and resets the
            // cursor, and the reload happens when the popup closes. Changes made by commands with
            // the popup closed reload on their own.
            if (IsClassFilterOptionsOpen)
            {
                _hasClassFilterChanges = true;
                PaginationMatchId = -1;
            }

            // The checked-only view filters on IsChecked, so it must run its filter again after
            // every check change.
            ControlUtil.RefreshView(CheckedClassFilterCollectionViewSource);
            // The collection itself never changes, so the clear button is re-checked here.
            ClearSelectedClassFilterCommand.RaiseCanExecuteChanged();
        }
    }

    private void FoePlayerListViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is FoeDataItemModel model)
        {
            // Same rule as the overview filter: blank text keeps every foe, otherwise the name
            // must contain the text, ignoring case. Items of other types keep the default
            // acceptance.
            e.Accepted = string.IsNullOrWhiteSpace(FilterFoesText) ||
                         model.Name.Contains(FilterFoesText, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    private void PeerPlayerListViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is PeerDataItemModel model)
        {
            e.Accepted = string.IsNullOrWhiteSpace(FilterPeersText) ||
                         model.Name.Contains(FilterPeersText, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    private void CheckedClassFilterCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is ClassCompositeItemModel model)
        {
            // Only checked classes are kept, so this view lists just the active class filters.
            e.Accepted = model.IsChecked;
        }
    }
}

/*
 * Drives a class statistics screen with two modes. The overview lists per-class stats fetched from
 * the server, filtered by checked classes, a minimum match count and name text. The detailed view
 * lists per-player stats for one class. FilteredClasses is both the class filter and the source of
 * the detailed view's class: checking exactly one class switches to the detailed view, which loads
 * that class's players through RefreshDetailedView. Changes to ClassSearchFilterOptions either
 * reload from the server or only re-run the local collection view filters. Two selected players
 * can be compared, which narrows the player grid to those rows and fills CompareItem with their
 * differences; most data work is marshalled onto the application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Client.Enum;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.Web;
using Prism.Commands;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.Util;
using ServiceStack;

namespace Welrenia.Avalon.Client.View.Classes;

/// <summary>
/// Each bindable property raises PropertyChanged only when its value actually changes, and several
/// setters start loads or filter refreshes as side effects, so assigning one from code can reload
/// data.
/// </summary>
public class ClassViewModel : INotifyPropertyChanged, IConnectedHomeView
{
    /// <summary>
    /// Backing fields for commands that are built on the first getter call and then reused, so a
    /// binding always gets the same command instance.
    /// </summary>
    private DelegateCommand _clearGroupSizeFilterCommand;
    private DelegateCommand _clearMinimumMatchCountCommand;
    private DelegateCommand _clearMinimumPlayerMatchCountCommand;
    private DelegateCommand _clearSelectedClassFilterCommand;
    private PlayerClassDetailCompareItemModel _compareItem;
    private DelegateCommand _comparePlayersCommand;
    private string _detailFilterText;
    private bool _isClassFilterOptionsOpen;
    private bool isComparing;
    private bool _isDetailedView;
    private bool _isLoadingDetails;
    /// <summary>
    /// Set when RefreshDetailedView is called while a load is running. The finally block of the
    /// running load clears it and starts exactly one more load.
    /// </summary>
    private bool _detailsRefreshPending;
    private bool _isLoadingOverview;
    private bool _isPreDetailView;
    private string _overviewFilterText;
    /// <summary>
    /// The left side of a comparison. CmdComparePlayersCommand pairs it with SelectedPlayer.
    /// </summary>
    private DetailedPlayerStatItemModel _previousSelectedPlayer;
    private DelegateCommand _refreshOverviewCommand;
    private DelegateCommand _resetFiltersCommand;
    /// <summary>
    /// Backing field for SelectedClassViewSource, the filtered and sorted view over
    /// SelectedClassData.
    /// </summary>
    private CollectionViewSource selectedClassViewSource;
    private DetailedPlayerStatItemModel _selectedPlayer;
    private DelegateCommand _toggleGroupSizeTypeCommand;
    private bool _isBackVisible;
    private bool _isOverviewButtonVisible;

    public CollectionViewSource CheckedClassFilterCollectionViewSource { get; set; }
    public CollectionViewSource ClassFilterDropDownCollectionViewSource { get; set; }
    public DelegateCommand ClearGroupSizeFilterCommand => _clearGroupSizeFilterCommand ?? (_clearGroupSizeFilterCommand = new DelegateCommand(async () =>
    {
        await CmdClearGroupSizeFilterCommand();
    }));
    public DelegateCommand ClearMinimumMatchCountCommand => _clearMinimumMatchCountCommand ?? (_clearMinimumMatchCountCommand = new DelegateCommand(async () =>
    {
        await CmdClearMinimumMatchCountCommand();
    }));
    public DelegateCommand ClearMinimumPlayerMatchCountCommand => _clearMinimumPlayerMatchCountCommand ?? (_clearMinimumPlayerMatchCountCommand = new DelegateCommand(async () =>
    {
        await CmdClearMinimumPlayerMatchCountCommand();
    }));
    public DelegateCommand ClearSelectedClassFilterCommand => _clearSelectedClassFilterCommand ?? (_clearSelectedClassFilterCommand = new DelegateCommand(async () =>
    {
        await CmdClearSelectedClassFilterCommand();
    }));
    /// <summary>
    /// Model that holds player comparison data.
    /// </summary>
    public PlayerClassDetailCompareItemModel CompareItem
    {
        get { return _compareItem; }
        set
        {
            // The equality check skips the notification when the same model is assigned again.
            if (Equals(value, _compareItem)) return;
            _compareItem = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The compared models are kept here so StopComparing can reset IsLeft on exactly those
    /// objects, even after the selection has moved on.
    /// </summary>
    private DetailedPlayerStatItemModel _leftCompare;
    /// <summary>
    /// Replaced on every overview refresh. Cancelling the old source makes an earlier refresh that
    /// is still running stop at its next cancellation check instead of writing into ClassStats.
    /// </summary>
    private CancellationTokenSource _refreshCancellationTokenSource = null;
    private DetailedPlayerStatItemModel _rightCompare;
    /// <summary>
    /// The command can run only while both players are set. ObservesProperty makes Prism re-query
    /// CanExecute whenever either property raises PropertyChanged.
    /// </summary>
    public DelegateCommand ComparePlayersCommand => _comparePlayersCommand ?? (_comparePlayersCommand = new DelegateCommand(async () =>
    {
        await CmdComparePlayersCommand();
    }, () => SelectedPlayer != null && PreviousSelectedPlayer != null).ObservesProperty(() => SelectedPlayer).ObservesProperty(() => PreviousSelectedPlayer));
    /// <summary>
    /// Filter text for the Detailed View
    /// </summary>
    public string DetailFilterText
    {
        get { return _detailFilterText; }
        set
        {
            if (value == _detailFilterText) return;
            _detailFilterText = value;
            OnPropertyChanged();
            // Re-runs SelectedClassViewSourceOnFilter so the player grid narrows to names
            // containing the text.
            ControlUtil.RefreshView(SelectedClassViewSource, "DetailFilterText");
        }
    }
    /// <summary>
    /// Starts as true because no class is checked after construction. While it is true, the
    /// overview filter lets every class through.
    /// </summary>
    private bool _isAllUnchecked = true;
    public bool IsAllUnchecked
    {
        get { return _isAllUnchecked; }
        set
        {
            if (value == _isAllUnchecked) return;
            _isAllUnchecked = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// While this dropdown is open, ClassCompositeItemModelOnPropertyChanged skips
    /// HandleCheckedChanged whenever exactly one class is checked. Closing the dropdown makes that
    /// deferred call, so the detailed view opens only after the dropdown closes.
    /// </summary>
    public bool IsClassFilterOptionsOpen
    {
        get { return _isClassFilterOptionsOpen; }
        set
        {
            if (value == _isClassFilterOptionsOpen) return;
            _isClassFilterOptionsOpen = value;
            if (value == false)
            {
                // Counts as zero when FilteredClasses is null, so closing the dropdown then does
                // nothing.
                var count = FilteredClasses?.Count(o => o.IsChecked) ?? 0;
                if (count == 1 && !IsDetailedView) HandleCheckedChanged();
            }
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Boolean value to indicate the player has selected two players: A new player and a previous player from the Detail View
    /// </summary>
    public bool IsComparing
    {
        get { return isComparing; }
        set
        {
            if (value == isComparing) return;
            isComparing = value;
            OnPropertyChanged();
        }
    }
    public bool IsDetailedView
    {
        get { return _isDetailedView; }
        set
        {
            if (value == _isDetailedView) return;
            _isDetailedView = value;
            // Turning the detailed view on starts a player load without awaiting it, so the setter
            // returns at once. Turning it off leaves SelectedClassData as it is.
            if (value == true) RefreshDetailedView().ConfigureAwait(false);
            // The overview button is visible exactly while the detailed view is shown.
            IsOverviewButtonVisible = value;
            OnPropertyChanged();
        }
    }
    public bool IsLoadingDetails
    {
        get { return _isLoadingDetails; }
        set
        {
            if (value == _isLoadingDetails) return;
            _isLoadingDetails = value;
            OnPropertyChanged();
        }
    }
    public bool IsLoadingOverview
    {
        get { return _isLoadingOverview; }
        set
        {
            if (value == _isLoadingOverview) return;
            _isLoadingOverview = value;
            OnPropertyChanged();
        }
    }
    public bool IsPreDetailView
    {
        get { return _isPreDetailView; }
        set
        {
            if (value == _isPreDetailView) return;
            _isPreDetailView = value;
            // Leaving the pre-detail state re-checks the saved classes through HandleOpenOverview.
            if (!value) HandleOpenOverview();
            OnPropertyChanged();
        }
    }
    public MainControlViewModel MainControlViewModel => MainControlViewModel.CurrentMainControlViewModel;
    /// <summary>
    /// Filter text for the Overview filter
    /// </summary>
    public string OverviewFilterText
    {
        get { return _overviewFilterText; }
        set
        {
            if (value == _overviewFilterText) return;
            _overviewFilterText = value;
            OnPropertyChanged();
            // Re-runs ClassOverviewViewSourceOnFilter so the overview narrows to class names
            // containing the text.
            ControlUtil.RefreshView(ClassOverviewViewSource, "OverviewFilterText");
        }
    }
    public CollectionViewSource ClassOverviewViewSource { get; set; } = new CollectionViewSource();
    public ProfileSearchFilterOptions ClassSearchFilterOptions { get; set; } = new ProfileSearchFilterOptions();
    /// <summary>
    /// Class data for the overview
    /// </summary>
    public ObservableCollection<ClassOverviewItemModel> ClassStats { get; set; } = new();
    /// <summary>
    /// Saved filters for restoring when view unloaded/restored for consistency.
    /// </summary>
    public List<EAvalonValidClassBans> PreviouslyFiltered { get; set; } = new();
    /// <summary>
    /// Previously selected player, populated on selecting a new player
    /// </summary>
    public DetailedPlayerStatItemModel PreviousSelectedPlayer
    {
        get { return _previousSelectedPlayer; }
        set
        {
            if (Equals(value, _previousSelectedPlayer)) return;
            _previousSelectedPlayer = value;
            OnPropertyChanged();
        }
    }
    public DelegateCommand RefreshOverviewCommand => _refreshOverviewCommand ?? (_refreshOverviewCommand =
            new DelegateCommand(async () => { await CmdRefreshOverviewCommand(); }));
    public DelegateCommand ResetFiltersCommand => _resetFiltersCommand ?? (_resetFiltersCommand = new DelegateCommand(async () => { await CmdResetFiltersCommand(); }));
    /// <summary>
    /// Class data for the selected class in the detailed view
    /// </summary>
    public ObservableCollection<DetailedPlayerStatItemModel> SelectedClassData { get; set; } = new();
    public CollectionViewSource SelectedClassViewSource
    {
        get { return selectedClassViewSource; }
        set
        {
            if (Equals(value, selectedClassViewSource)) return;
            selectedClassViewSource = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The SelectedPlayer from the Detailed View. Saved for comparing to PreviousSelectedPlayer
    /// </summary>
    public DetailedPlayerStatItemModel SelectedPlayer
    {
        get { return _selectedPlayer; }
        set
        {
            if (Equals(value, _selectedPlayer)) return;
            _selectedPlayer = value;
            OnPropertyChanged();
            // SelectedPlayerCount is read from the grid rather than stored, so it is re-announced
            // together with the selection.
            OnPropertyChanged(nameof(SelectedPlayerCount));

            // If either side of a comparison is gone, comparison mode ends so the player filter
            // stops hiding the other rows.
            if (value == null || PreviousSelectedPlayer == null)
            {
                if (IsComparing) StopComparing();
            }

        }
    }
    /// <summary>
    /// Reads the grid's current multi-selection directly, and gives 0 while View or its grid is not
    /// set.
    /// </summary>
    public int SelectedPlayerCount => View?.PlayerClassDataGrid?.SelectedItems?.Count ?? 0;
    public ObservableCollection<ClassCompositeItemModel> FilteredClasses { get; set; } = new();
    public DelegateCommand ToggleGroupSizeTypeCommand => _toggleGroupSizeTypeCommand ?? (_toggleGroupSizeTypeCommand = new DelegateCommand(async () =>
    {
        await CmdToggleGroupSizeTypeCommand();
    }));
    /// <summary>
    /// Both totals enumerate the filtered view on every read. UpdateOverviewItems and
    /// UpdateSelectedClassItems raise their change notifications after re-filtering.
    /// </summary>
    public int TotalClasses => ClassOverviewViewSource.View.OfType<object>().Count();
    public int TotalPlayerClasses => SelectedClassViewSource.View.OfType<object>().Count();
    public ClassView View { get; set; }

    /// <summary>
    /// Builds one ClassCompositeItemModel per EAvalonValidClassBans value and watches its IsChecked
    /// changes. It then wires four collection views over three sources: FilteredClasses feeds both
    /// the realm-grouped dropdown and the list of checked classes, ClassStats feeds the overview,
    /// and SelectedClassData feeds the player grid.
    /// </summary>
    public ClassViewModel()
    {
        foreach (var clazz in System.Enum.GetValues(typeof(EAvalonValidClassBans)).OfType<EAvalonValidClassBans>().ToList())
        {
            var model = new ClassCompositeItemModel() { Class = clazz };
            model.PropertyChanged += ClassCompositeItemModelOnPropertyChanged;
            FilteredClasses.Add(model);
        }
        // Assigned through the property, so PropertyChanged fires here before any view is bound.
        SelectedClassViewSource = new CollectionViewSource() { Source = SelectedClassData };
        SelectedClassViewSource.Filter += SelectedClassViewSourceOnFilter;
        var dropDownSource = new CollectionViewSource()
        {
            Source = FilteredClasses,
            GroupDescriptions = { new PropertyGroupDescription("Realm") }
        };
        // The dropdown sorts by realm first and then by class name inside each realm group.
        dropDownSource.SortDescriptions.Add(new SortDescription("Realm", ListSortDirection.Ascending));
        dropDownSource.SortDescriptions.Add(new SortDescription("ClassString", ListSortDirection.Ascending));
        ClassFilterDropDownCollectionViewSource = dropDownSource;
        ClassFilterDropDownCollectionViewSource.Filter += ClassFilterDropDownCollectionViewSourceOnFilterDropDown;
        var checkedSource = new CollectionViewSource()
        {
            Source = FilteredClasses,
            GroupDescriptions = { new PropertyGroupDescription("Realm") }
        };
        // The checked list is grouped by realm but sorted only by class name.
        checkedSource.SortDescriptions.Add(new SortDescription("ClassString", ListSortDirection.Ascending));
        CheckedClassFilterCollectionViewSource = checkedSource;
        CheckedClassFilterCollectionViewSource.Filter += CheckedClassFilterCollectionViewSourceOnFilter;
        ClassOverviewViewSource.Source = ClassStats;
        // The overview starts with the most played classes at the top.
        ClassOverviewViewSource.SortDescriptions.Add(new SortDescription("TotalGames", ListSortDirection.Descending));
        ClassOverviewViewSource.Filter += ClassOverviewViewSourceOnFilter;
        // Subscribed last, so option changes made while the object is being built cannot start
        // loads.
        ClassSearchFilterOptions.PropertyChanged += ClassSearchFilterOptionsOnPropertyChanged;
    }

    /// <summary>
    /// Going back to the overview is the same as a full reset: comparison stopped, detailed view
    /// left, class filters cleared.
    /// </summary>
    public ICommand OverviewCommand => ResetFiltersCommand;
    public bool IsBackVisible
    {
        get { return true; }
        set
        {
            if (value == _isBackVisible) return;
            _isBackVisible = value;
            OnPropertyChanged();
        }
    }
    public bool IsOverviewButtonVisible
    {
        get { return _isOverviewButtonVisible; }
        set
        {
            if (value == _isOverviewButtonVisible) return;
            _isOverviewButtonVisible = value;
            OnPropertyChanged();
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Cycles the match type GreaterThanOrEqual → LessThanOrEqual → Equals → GreaterThanOrEqual;
    /// any other value stays as it is. When the options object reports the change,
    /// ClassSearchFilterOptionsOnPropertyChanged reloads the overview and, if open, the detailed
    /// view.
    /// </summary>
    public async Task CmdToggleGroupSizeTypeCommand()
    {
        switch (ClassSearchFilterOptions.GroupSizeType)
        {
            case ENumberMatchType.GreaterThanOrEqual:
                ClassSearchFilterOptions.GroupSizeType = ENumberMatchType.LessThanOrEqual;
                break;
            case ENumberMatchType.LessThanOrEqual:
                ClassSearchFilterOptions.GroupSizeType = ENumberMatchType.Equals;
                break;
            case ENumberMatchType.Equals:
                ClassSearchFilterOptions.GroupSizeType = ENumberMatchType.GreaterThanOrEqual;
                break;
        }
    }
    /// <summary>
    /// Group size 0 with GreaterThanOrEqual is the reset state. Each reported change starts its own
    /// reload, and the second one cancels the first through _refreshCancellationTokenSource.
    /// </summary>
    public async Task CmdClearGroupSizeFilterCommand()
    {
        ClassSearchFilterOptions.GroupSize = 0;
        ClassSearchFilterOptions.GroupSizeType = ENumberMatchType.GreaterThanOrEqual;
    }
    /// <summary>
    /// Toggles comparison mode. Starting a comparison computes each stat as right minus left, where
    /// right is the current selection and left is the previous one, and shows each percentage
    /// relative to the right value. For example, left AvgCc 40 and right 50 give 10, and 10 / 50 *
    /// 100 gives "10 (20.0%)". WinRate shows only the difference, in percentage points.
    /// </summary>
    public async Task CmdComparePlayersCommand()
    {
        if (!IsComparing)
        {
            if (PreviousSelectedPlayer != null && SelectedPlayer != null)
            {
                _leftCompare = PreviousSelectedPlayer;
                _rightCompare = SelectedPlayer;
                var right = _rightCompare;
                // IsLeft is what ActivateHeaders sorts on. Ascending order puts false before true,
                // so the right (current) player's row comes first.
                right.IsLeft = false;
                var left = _leftCompare;
                left.IsLeft = true;
                var cc = right.AvgCc - left.AvgCc;
                var ccpm = right.AvgCcPm - left.AvgCcPm;
                var damageDealt = right.AvgDmgDealt - left.AvgDmgDealt;
                var damageDealtPm = right.AvgDmgDealtPm - left.AvgDmgDealtPm;
                var damageTaken = right.AvgDmgTaken - left.AvgDmgTaken;
                var damageTakenPm = right.AvgDmgTakenPm - left.AvgDmgTakenPm;
                var healed = right.AvgHealed - left.AvgHealed;
                var healedPm = right.AvgHealedPm - left.AvgHealedPm;
                var spells = right.AvgSpells - left.AvgSpells;
                var spellsPm = right.AvgSpellsPm - left.AvgSpellsPm;
                var statDebuffs = right.AvgStatDebuffs - left.AvgStatDebuffs;
                var statDebuffsPm = right.AvgStatDebuffsPm - left.AvgStatDebuffsPm;
                var totalGames = right.TotalGames - left.TotalGames;
                var winRate = right.WinRate - left.WinRate;
                CompareItem = new PlayerClassDetailCompareItemModel()
                {
                    AvgCc = $"{cc:N0} ({(double)cc / right.AvgCc * 100:N1}%)",
                    AvgCcPm = $"{ccpm:N2} ({ccpm / right.AvgCcPm * 100:N1}%)",
                    AvgDmgDealt = $"{damageDealt:N0} ({(double)damageDealt / right.AvgDmgDealt * 100:N1}%)",
                    AvgDmgDealtPm = $"{damageDealtPm:N0} ({(double)damageDealtPm / right.AvgDmgDealtPm * 100:N1}%)",
                    AvgDmgTaken = $"{damageTaken:N0} ({(double)damageTaken / right.AvgDmgTaken * 100:N1}%)",
                    AvgDmgTakenPm = $"{damageTakenPm:N0} ({(double)damageTakenPm / right.AvgDmgTakenPm * 100:N1}%)",
                    AvgHealed = $"{healed:N0} ({(double)healed / right.AvgHealed * 100:N1}%)",
                    AvgHealedPm = $"{healedPm:N0} ({(double)healedPm / right.AvgHealedPm * 100:N1}%)",
                    AvgSpells = $"{spells:N0} ({(double)spells / right.AvgSpells * 100:N1}%)",
                    AvgSpellsPm = $"{spellsPm:N0} ({(double)spellsPm / right.AvgSpellsPm * 100:N1}%)",
                    AvgStatDebuffs = $"{statDebuffs:N0} ({(double)statDebuffs / right.AvgStatDebuffs * 100:N1}%)",
                    AvgStatDebuffsPm = $"{statDebuffsPm:N0} ({(double)statDebuffsPm / right.AvgStatDebuffsPm * 100:N1}%)",
                    TotalGames = $"{totalGames:N0} ({(double)totalGames / right.TotalGames * 100:N1}%)",
                    WinRate = $"{winRate:N1}%"
                };
                IsComparing = true;
                // Refreshing makes SelectedClassViewSourceOnFilter take its comparing branch, so
                // only the two compared rows stay visible.
                await ControlUtil.RefreshView(SelectedClassViewSource, "CmdComparePlayersCommand");
                // Not awaited. DelayHeadersColumns waits briefly on the thread pool and then
                // applies the IsLeft sort through the dispatcher, after this method has returned.
                Task.Run(DelayHeadersColumns).ConfigureAwait(false);
            }
        }
        else
        {
            // Ending a comparison: reset the flags, drop the IsLeft sort on the UI thread, then
            // re-filter the full list and recompute its best-value flags.
            StopComparing();
            Application.Current.Dispatcher.Invoke(StopCompareHeaders);
            await UpdateSelectedClassItems();
        }
    }

    /// <summary>
    /// Clears the comparison flags and grouping but does not refresh the view. Callers that need
    /// the full list back, such as CmdComparePlayersCommand, call UpdateSelectedClassItems
    /// afterwards.
    /// </summary>
    private void StopComparing()
    {
        IsComparing = false;
        SelectedClassViewSource.GroupDescriptions.Clear();
        if (_leftCompare != null) _leftCompare.IsLeft = false;
        if (_rightCompare != null) _rightCompare.IsLeft = false;
        _leftCompare = null;
        _rightCompare = null;
    }

    /// <summary>
    /// Zero turns the minimum off, because the filters apply it only when it is greater than 0.
    /// </summary>
    public async Task CmdClearMinimumPlayerMatchCountCommand()
    {
        ClassSearchFilterOptions.MinimumPlayerMatchCount = 0;
    }
    public async Task CmdClearMinimumMatchCountCommand()
    {
        ClassSearchFilterOptions.MinimumOverviewMatchCount = 0;
    }
    /// <summary>
    /// Re-checks every class saved in PreviouslyFiltered, matched by enum value, and then empties
    /// the list; saved values with no matching model are skipped. Each IsChecked change goes
    /// through ClassCompositeItemModelOnPropertyChanged. The work runs on the thread pool, and
    /// exceptions are swallowed.
    /// </summary>
    private void HandleOpenOverview()
    {
        Task.Run(async () =>
        {
            try
            {
                // Iterates over a copy, so clearing or changing the list does not break the loop.
                foreach (var oldFilter in PreviouslyFiltered.ToList())
                {
                    var newFilter = FilteredClasses.FirstOrDefault(o => o.Class == oldFilter);
                    if (newFilter != null) newFilter.IsChecked = true;
                }
                PreviouslyFiltered.Clear();
            }
            catch (Exception e)
            {
                // ignored
            }
        });
    }
    /// <summary>
    /// Reloads the overview from the server. The new token lets a later call stop this one, and
    /// each ThrowIfCancellationRequested sits after a point where a newer call may have started.
    /// For example, with two quick changes, the first call's late response throws at the check
    /// after the request and adds nothing, leaving ClassStats to the second call. All exceptions,
    /// including cancellation, are swallowed.
    /// </summary>
    public async Task CmdRefreshOverviewCommand()
    {
        _refreshCancellationTokenSource?.Cancel();
        _refreshCancellationTokenSource = new CancellationTokenSource();
        var ct = _refreshCancellationTokenSource.Token;
        IsLoadingOverview = true;
        try
        {
            // Invoke<Task> runs the async lambda on the dispatcher and returns its task, so
            // awaiting it waits for the whole load and not only its first synchronous part.
            await Application.Current.Dispatcher.Invoke<Task>(async () =>
            {
                using var cl = LoginService.Instance.GetDefaultWebAuthClient();
                ct.ThrowIfCancellationRequested();
                ClassStats.Clear();
                // The integer values of every defined class. Overview rows whose class is not a
                // member of EAvalonValidClassBans are dropped.
                var valid = System.Enum.GetValues(typeof(EAvalonValidClassBans)).OfType<EAvalonValidClassBans>().Select(o => (int)o).ToList();
                var resp = await HttpUtil.Request<GetClassOverviewResponse>(cl, new GetClassOverview()
                {
                    SearchRange = ClassSearchFilterOptions.SearchRangeType,
                    GroupSize = ClassSearchFilterOptions.GroupSize,
                    GroupSizeType = ClassSearchFilterOptions.GroupSizeType
                });
                ct.ThrowIfCancellationRequested();
                if (resp != null)
                {
                    foreach (var overviewItem in resp.OverviewItems)
                    {
                        // ServiceStack's ConvertTo copies the DTO's matching properties into a new
                        // view model.
                        var model = overviewItem.ConvertTo<ClassOverviewItemModel>();
                        if (valid.Contains((int)model.EnumClass)) ClassStats.Add(model);
                    }
                }
                ct.ThrowIfCancellationRequested();
                // Re-filters the new rows and sets their best-value flags.
                await UpdateOverviewItems();
            }, DispatcherPriority.Normal, ct);
        }
        catch (Exception e)
        {
            // intentionally blank: ignore errors
        }
        finally
        {
            IsLoadingOverview = false;
        }
    }
    /// <summary>
    /// Re-runs the overview filter and then marks the best rows among the visible ones only.
    /// Highest heal, damage dealt, win rate, CC, pick rate and match count count as best, while
    /// lowest damage taken does. Ties flag every tied row. With no visible rows, the flags keep
    /// their old values. Errors are swallowed.
    /// </summary>
    private async Task UpdateOverviewItems()
    {
        try
        {
            await Application.Current.Dispatcher.Invoke<Task>(async () =>
            {
                await ControlUtil.RefreshView(ClassOverviewViewSource, "UpdateOverviewItems");
                var stats = ClassOverviewViewSource.View.OfType<ClassOverviewItemModel>().ToList();
                if (stats.Count > 0)
                {
                    var healed = stats.Max(o => o.AvgHealedPm);
                    var dealt = stats.Max(o => o.AvgDmgDealtPm);
                    // Min, not Max: less damage taken counts as best.
                    var taken = stats.Min(o => o.AvgDmgTakenPm);
                    var win = stats.Max(o => o.WinRate);
                    var cc = stats.Max(o => o.AvgCcPm);
                    var pick = stats.Max(o => o.PickRate);
                    var matches = stats.Max(o => o.TotalGames);
                    foreach (var model in stats)
                    {
                        model.IsBestHeal = healed == model.AvgHealedPm;
                        model.IsBestDmg = dealt == model.AvgDmgDealtPm;
                        model.IsBestTaken = taken == model.AvgDmgTakenPm;
                        // Win rate and pick rate are compared within 0.001 instead of exactly. For
                        // example, 52.3 and 52.3004 both get the flag.
                        model.IsBestWin = Math.Abs(win - model.WinRate) < .001;
                        model.IsBestCc = cc == model.AvgCcPm;
                        model.IsBestPick = Math.Abs(pick - model.PickRate) < .001;
                        model.IsMostMatches = matches == model.TotalGames;
                    }
                }
                OnPropertyChanged(nameof(TotalClasses));
            });
        }
        catch (Exception e)
        {
            // ignored
        }
    }
    /// <summary>
    /// Resets realm and class type to Any and unchecks every class. Each uncheck fires
    /// ClassCompositeItemModelOnPropertyChanged, and with no class checked the overview shows
    /// everything again.
    /// </summary>
    public async Task CmdClearSelectedClassFilterCommand()
    {
        ClassSearchFilterOptions.Realm = EClassRealmSearch.Any;
        ClassSearchFilterOptions.ClassType = EClassTypeSearch.Any;
        foreach (var model in FilteredClasses)
        {
            model.IsChecked = false;
        }
    }
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// Assigns and notifies only when the value differs under the default comparer, and returns
    /// whether it did.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
    /// <summary>
    /// A call made while a load is already running returns at once and queues one more load, which
    /// starts when the running one ends. The
    /// class used is the first checked one. With none checked, the list is only cleared. Errors are
    /// not caught here.
    /// </summary>
    public async Task RefreshDetailedView()
    {
        // The IsLoadingDetails check and set run on the dispatcher thread, so a second call can
        // only get in while this one is awaiting its request, and the flag catches that case.
        await Application.Current.Dispatcher.Invoke<Task>(async () =>
        {
            if (IsLoadingDetails)
            {
                _detailsRefreshPending = true;
                return;
            }
            IsLoadingDetails = true;
            try
            {
                var item = FilteredClasses.FirstOrDefault(o => o.IsChecked);
                using var cl = LoginService.Instance.GetDefaultWebAuthClient();
                // Cleared before the request, so the previous class's players disappear while the
                // new ones load.
                SelectedClassData.Clear();
                if (item != null)
                {
                    var resp = await HttpUtil.Request<GetPlayerClassOverviewResponse>(cl, new GetPlayerClassOverview()
                    {
                        Class = (int)item.Class,
                        SearchRange = ClassSearchFilterOptions.SearchRangeType,
                        GroupSize = ClassSearchFilterOptions.GroupSize,
                        GroupSizeType = ClassSearchFilterOptions.GroupSizeType
                    });
                    if (resp != null)
                    {
                        foreach (var overviewItem in resp.OverviewItems)
                        {
                            var model = overviewItem.ConvertTo<DetailedPlayerStatItemModel>();
                            // Marks the row that belongs to the logged-in user.
                            model.IsMyUser = Equals(model.ResolvedUser, LoginService.Instance.MyUser);
                            SelectedClassData.Add(model);
                        }
                    }
                    await UpdateSelectedClassItems();
                }
            }
            finally
            {
                IsLoadingDetails = false;
                if (_detailsRefreshPending)
                {
                    _detailsRefreshPending = false;
                    // The queued load is started without being awaited. It reads the checked class
                    // and the options at that moment, so any number of calls made during the
                    // earlier load end up as a single reload with the latest state.
                    RefreshDetailedView().ConfigureAwait(false);
                }
            }
        });
    }
    /// <summary>
    /// Same best-value marking as UpdateOverviewItems but for players, and without pick rate.
    /// During a comparison the view holds only the two compared players, so the flags are computed
    /// between them.
    /// </summary>
    private async Task UpdateSelectedClassItems()
    {
        try
        {
            await Application.Current.Dispatcher.Invoke<Task>(async () =>
            {
                await ControlUtil.RefreshView(SelectedClassViewSource, "UpdateSelectedClassItems");
                var players = SelectedClassViewSource.View.OfType<DetailedPlayerStatItemModel>().ToList();
                if (players.Count > 0)
                {
                    var healed = players.Max(o => o.AvgHealedPm);
                    var dealt = players.Max(o => o.AvgDmgDealtPm);
                    var taken = players.Min(o => o.AvgDmgTakenPm);
                    var win = players.Max(o => o.WinRate);
                    var cc = players.Max(o => o.AvgCcPm);
                    var matches = players.Max(o => o.TotalGames);
                    foreach (var model in players)
                    {
                        model.IsBestHeal = healed == model.AvgHealedPm;
                        model.IsBestDmg = dealt == model.AvgDmgDealtPm;
                        model.IsBestTaken = taken == model.AvgDmgTakenPm;
                        model.IsBestWin = Math.Abs(win - model.WinRate) < .001;
                        model.IsBestCc = cc == model.AvgCcPm;
                        model.IsMostMatches = matches == model.TotalGames;
                    }
                }
                OnPropertyChanged(nameof(TotalPlayerClasses));
            });
        }
        catch (Exception e)
        {
            // ignored
        }
    }
    /// <summary>
    /// StopComparing runs first, so the player filter is not left in its two-row mode. Leaving the
    /// detailed view does not clear SelectedClassData.
    /// </summary>
    public async Task CmdResetFiltersCommand()
    {
        StopComparing();
        IsDetailedView = false;
        await CmdClearSelectedClassFilterCommand();
    }
    /// <summary>
    /// Maps the selected class type onto a fixed set of classes; Any, or a type not listed, matches
    /// every class. Some classes belong to two sets: Valewalker is both Hybrid and Caster, and
    /// Heretic is both Caster and Support.
    /// </summary>
    private bool IsClassType(EAvalonValidClassBans cl)
    {
        // these are all organized, do not remove the needless new lines.
        return ClassSearchFilterOptions.ClassType switch
        {
            EClassTypeSearch.Heavy =>
                cl == EAvalonValidClassBans.Armsman ||
                cl == EAvalonValidClassBans.Warrior ||
                cl == EAvalonValidClassBans.Hero,

            EClassTypeSearch.Light_Tank =>
                cl == EAvalonValidClassBans.Mercenary ||
                cl == EAvalonValidClassBans.Berserker ||
                cl == EAvalonValidClassBans.Blademaster,

            EClassTypeSearch.Hybrid =>
                cl is EAvalonValidClassBans.Paladin or EAvalonValidClassBans.Minstrel or EAvalonValidClassBans.Reaver or EAvalonValidClassBans.Thane or EAvalonValidClassBans.Skald or
                    EAvalonValidClassBans.Savage or EAvalonValidClassBans.Valkyrie or EAvalonValidClassBans.Champion or EAvalonValidClassBans.Valewalker or EAvalonValidClassBans.Vampiir or
                    EAvalonValidClassBans.MaulerHib,

            EClassTypeSearch.Caster =>
                cl == EAvalonValidClassBans.Theurgist ||
                cl is EAvalonValidClassBans.Wizard or EAvalonValidClassBans.Sorcerer ||
                cl == EAvalonValidClassBans.Cabalist ||
                cl is EAvalonValidClassBans.Spiritmaster or EAvalonValidClassBans.Runemaster ||
                cl is EAvalonValidClassBans.Bonedancer or EAvalonValidClassBans.Heretic ||
                cl is EAvalonValidClassBans.Bainshee or EAvalonValidClassBans.Eldritch or EAvalonValidClassBans.Enchanter ||
                cl is EAvalonValidClassBans.Animist or EAvalonValidClassBans.Valewalker,

            EClassTypeSearch.Support =>
                cl is EAvalonValidClassBans.Cleric or EAvalonValidClassBans.Friar or EAvalonValidClassBans.Healer ||
                cl is EAvalonValidClassBans.Shaman or EAvalonValidClassBans.Heretic ||
                cl is EAvalonValidClassBans.Warden or EAvalonValidClassBans.Druid or EAvalonValidClassBans.Bard,

            _ => true
        };
    }

    /// <summary>
    /// Refreshes the checked-class list, recomputes IsAllUnchecked and re-filters the overview. It
    /// then decides on the dispatcher whether exactly one class is checked. The count is taken
    /// again after 100 ms, because selecting a realm or type changes IsChecked one model at a time
    /// and the count can pass through 1 on the way. Only the second result sets IsDetailedView.
    /// </summary>
    public void HandleCheckedChanged()
    {
        ControlUtil.RefreshView(CheckedClassFilterCollectionViewSource, "HandleCheckedChanged");
        IsAllUnchecked = FilteredClasses.All(o => !o.IsChecked);
        UpdateOverviewItems().ConfigureAwait(true);
        _ = Application.Current.Dispatcher.Invoke<Task>(async () =>
        {
            var val = FilteredClasses.Count(model => model.IsChecked) == 1;
            // Setting IsPreDetailView to false runs HandleOpenOverview, which restores saved
            // checks.
            IsPreDetailView = val;
            await Task.Delay(100);
            val = FilteredClasses.Count(model => model.IsChecked) == 1;
            IsPreDetailView = val;
            IsDetailedView = val;
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// In comparison mode only the two compared players pass. Otherwise a player must meet the
    /// minimum match count (0 turns it off) and contain DetailFilterText in their name, ignoring
    /// case.
    /// </summary>
    private void SelectedClassViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is DetailedPlayerStatItemModel item)
        {
            if (IsComparing)
            {
                e.Accepted = item == PreviousSelectedPlayer || item == SelectedPlayer;
                return;
            }
            var accept = true;
            if (accept && ClassSearchFilterOptions.MinimumPlayerMatchCount > 0)
            {
                accept = item.TotalGames >= ClassSearchFilterOptions.MinimumPlayerMatchCount;
            }
            if (accept && !string.IsNullOrWhiteSpace(DetailFilterText))
            {
                accept = item.Player.Contains(DetailFilterText, StringComparison.InvariantCultureIgnoreCase);
            }
            e.Accepted = accept;
        }
    }

    /// <summary>
    /// With realm and type both Any, every class is shown. Otherwise the realm must match unless it
    /// is Any, and then the class type must match unless it is Any. Realms are compared by integer
    /// value, so the search enum and the item's realm enum must share numbering.
    /// </summary>
    private void ClassFilterDropDownCollectionViewSourceOnFilterDropDown(object sender, FilterEventArgs e)
    {
        if (e.Item is ClassCompositeItemModel item)
        {
            var byClassType = ClassSearchFilterOptions.ClassType == EClassTypeSearch.Any;
            var byRealm = ClassSearchFilterOptions.Realm == EClassRealmSearch.Any;
            var result = byRealm && byClassType;
            if (!result)
            {
                result = byRealm || (int)item.Realm == (int)ClassSearchFilterOptions.Realm;
                if (result && !byClassType) result = IsClassType(item.Class);
            }
            e.Accepted = result;
        }
    }

    /// <summary>
    /// Options sent to the server (search range, group size, group size type) reload the overview
    /// and, when it is open, the detailed view. The two minimum counts only re-filter locally.
    /// Choosing a realm or class type other than Any re-filters the dropdown and replaces the
    /// checks with exactly the matching classes, and each change starts the IsChecked handling;
    /// choosing Any leaves the checks alone.
    /// </summary>
    private void ClassSearchFilterOptionsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(ClassSearchFilterOptions.SearchRangeType):
                CmdRefreshOverviewCommand().ConfigureAwait(false);
                if (IsDetailedView) RefreshDetailedView().ConfigureAwait(false);
                break;
            case nameof(ClassSearchFilterOptions.GroupSize):
                CmdRefreshOverviewCommand().ConfigureAwait(false);
                if (IsDetailedView) RefreshDetailedView().ConfigureAwait(false);
                break;
            case nameof(ClassSearchFilterOptions.GroupSizeType):
                CmdRefreshOverviewCommand().ConfigureAwait(false);
                if (IsDetailedView) RefreshDetailedView().ConfigureAwait(false);
                break;
            case nameof(ClassSearchFilterOptions.MinimumOverviewMatchCount):
                UpdateOverviewItems().ConfigureAwait(false);
                break;
            case nameof(ClassSearchFilterOptions.MinimumPlayerMatchCount):
                UpdateSelectedClassItems().ConfigureAwait(false);
                break;
            case nameof(ClassSearchFilterOptions.Realm):
                ControlUtil.RefreshView(ClassFilterDropDownCollectionViewSource, "ClassSearchFilterOptionsOnPropertyChanged");
                if (ClassSearchFilterOptions.Realm != EClassRealmSearch.Any)
                {
                    foreach (var model in FilteredClasses)
                    {
                        // The search realm is cast to ERealm, which relies on both enums using the
                        // same integer values.
                        var realm = (ERealm)ClassSearchFilterOptions.Realm;
                        model.IsChecked = model.Realm == realm;
                    }
                }
                break;
            case nameof(ClassSearchFilterOptions.ClassType):
                ControlUtil.RefreshView(ClassFilterDropDownCollectionViewSource, "ClassSearchFilterOptionsOnPropertyChanged");
                if (ClassSearchFilterOptions.ClassType != EClassTypeSearch.Any)
                {
                    foreach (var model in FilteredClasses)
                    {
                        model.IsChecked = IsClassType(model.Class);
                    }
                }
                break;
        }
    }
    private void ClassOverviewViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is ClassOverviewItemModel item)
        {
            // When nothing is checked every class passes. Otherwise the row's class must be
            // checked in FilteredClasses, matched by numeric class value, and then the minimum
            // match count and the name text are applied in turn.
            var classCondition = IsAllUnchecked || (FilteredClasses?.FirstOrDefault(o => (int)o.Class == (byte)item.EnumClass)?.IsChecked == true);
            if (classCondition && ClassSearchFilterOptions.MinimumOverviewMatchCount > 0)
            {
                classCondition = item.TotalGames >= ClassSearchFilterOptions.MinimumOverviewMatchCount;
            }
            if (classCondition && !string.IsNullOrWhiteSpace(OverviewFilterText))
            {
                classCondition = item.Class.Contains(OverviewFilterText, StringComparison.InvariantCultureIgnoreCase);
            }
            e.Accepted = classCondition;
        }
    }

    /// <summary>
    /// Each IsChecked change reruns HandleCheckedChanged unless the dropdown is open and exactly
    /// one class is checked; that case waits for the dropdown to close. While the detailed view is
    /// shown, check changes do not touch the overview or the view mode.
    /// </summary>
    private void ClassCompositeItemModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ClassCompositeItemModel.IsChecked))
        {
            if (IsClassFilterOptionsOpen)
            {
                try
                {
                    if (FilteredClasses?.Count(o => o.IsChecked) == 1) return;
                }
                catch (Exception ex)
                {
                    // intentionally ignored
                }
            }

            if (!IsDetailedView) HandleCheckedChanged();
        }
    }

    /// <summary>
    /// The checked-class list shows only the classes that are currently checked.
    /// </summary>
    private void CheckedClassFilterCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is ClassCompositeItemModel item)
        {
            var accepted = item.IsChecked;
            e.Accepted = accepted;
        }
    }

    /// <summary>
    /// Waits briefly and then applies the comparison sort on the UI thread.
    /// </summary>
    private async Task DelayHeadersColumns()
    {
        await Task.Delay(1);
        Application.Current.Dispatcher.Invoke(ActivateHeaders);
    }

    /// <summary>
    /// For each grid column whose header text is a single space, replaces the view's sort with
    /// IsLeft ascending and shows an ascending arrow on that column. DeferRefresh batches the clear
    /// and the add into one refresh. Setting SortDirection through null, Descending and then
    /// Ascending makes the grid show Ascending even if it already had that value. Errors are
    /// swallowed.
    /// </summary>
    private void ActivateHeaders()
    {
        try
        {
            foreach (var col in View.PlayerClassDataGrid.Columns)
            {
                if (col?.Header?.ToString()?.ToLower() == " ")
                {
                    using (SelectedClassViewSource.DeferRefresh())
                    {
                        SelectedClassViewSource.SortDescriptions.Clear();
                        SelectedClassViewSource.SortDescriptions.Add(new SortDescription(nameof(DetailedPlayerStatItemModel.IsLeft), ListSortDirection.Ascending));
                    }
                    col.SortDirection = null;
                    col.SortDirection = ListSortDirection.Descending;
                    col.SortDirection = ListSortDirection.Ascending;
                    SelectedClassViewSource.View.Refresh();
                }
            }
        }
        catch (Exception ex)
        {
            // ignored
        }
    }
    /// <summary>
    /// Removes every sort, including the IsLeft sort from ActivateHeaders, so the grid falls back
    /// to the source order of SelectedClassData.
    /// </summary>
    private void StopCompareHeaders()
    {
        SelectedClassViewSource.SortDescriptions.Clear();
    }
}

/*
 * Holds the arena statistic rows and a CollectionViewSource that presents them. Rows are sorted by
 * Stat descending and grouped by TeamIndex when IsOrderByTeam is true. They are filtered to
 * visible rows whose Statistic matches the observer's selected one. Live shaping re-sorts,
 * re-groups and re-filters the view when the listed item properties change, without rebuilding it.
 * UpdatePercentage scales each matching row against the largest value and then raises
 * PercentUpdated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using RalvoZa.Controllers;
using ComponentModel = System.ComponentModel;

namespace Welrenia.Avalon.Client.View.Arena;

public class ArenaStatisticListModel : ComponentModel.INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsOrderByTeam
    {
        get => isOrderByTeam;
        set
        {
            if (value == isOrderByTeam) return;
            isOrderByTeam = value;
            OnPropertyChanged(nameof(IsOrderByTeam));
            HandleOrderChange();
        }
    }

    public ObserverViewModel ObserverModel { get; set; }
    public EVisibleArenaStatistics Statistic => ObserverModel.SelectedStatistics;
    public ObservableCollection<ArenaStatisticCompositeItemModel> Statistics { get; set; } = new();
    public CollectionViewSource ViewSource { get; set; } = new();

    public ArenaStatisticListModel(ObserverViewModel model)
    {
        ObserverModel = model;
        ViewSource.Source = Statistics;
        ViewSource.IsLiveSortingRequested = true;
        ViewSource.IsLiveGroupingRequested = true;
        ViewSource.IsLiveFilteringRequested = true;
        // Live filtering watches only IsVisible. A change of the selected statistic is picked up
        // only when the view filters again, because the filter reads Statistic at that time.
        ViewSource.SortDescriptions.Add(new SortDescription("Stat", ListSortDirection.Descending));
        ViewSource.LiveGroupingProperties.Add("TeamIndex");
        ViewSource.LiveSortingProperties.Add("Stat");
        ViewSource.LiveSortingProperties.Add("TeamIndex");
        ViewSource.LiveFilteringProperties.Add("IsVisible");
        ViewSource.Filter += ViewSourceOnFilter;
        // The field starts false, so this assignment passes the setter's equality check and
        // installs the TeamIndex grouping.
        IsOrderByTeam = true;
    }

    void HandleOrderChange()
    {
        if (IsOrderByTeam)
        {
            // Clearing first keeps exactly one group description after repeated toggles.
            ViewSource.GroupDescriptions.Clear();
            ViewSource.GroupDescriptions.Add(new PropertyGroupDescription("TeamIndex"));
        }
        else
        {
            ViewSource.GroupDescriptions.Clear();
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    public event System.Action PercentUpdated;

    public void UpdatePercentage()
    {
        try
        {
            // Only rows for the selected statistic are scaled; all other rows keep their old
            // Percentage.
            var myStatistics = Statistics.Where(o => o.Statistic == ObserverModel.SelectedStatistics).ToList();

            if (myStatistics.Count > 0)
            {
                var max = myStatistics.Max(model => model.Stat);

                foreach (var myStatistic in myStatistics)
                {
                    // Example: Stats 50, 200 and 100 give a max of 200 and percentages 0.25, 1.0
                    // and 0.5. When every Stat is 0, all rows get 0 instead of dividing by zero.
                    if (max == 0)
                        myStatistic.Percentage = 0;
                    else
                        myStatistic.Percentage = (double)myStatistic.Stat / max;
                }
            }

            // This event is raised even when no row matched. If anything above throws, the
            // exception is swallowed and the event is skipped.
            PercentUpdated?.Invoke();
        }
        catch (Exception)
        {
        }
    }

    private void ViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is ArenaStatisticCompositeItemModel model)
        {
            // Hidden rows are rejected before the statistic check. Items of other types keep the
            // default Accepted value.
            if ( !model.IsVisible )
            {
                e.Accepted = false;
                return;
            }
            
            e.Accepted = model.Statistic == Statistic;
        }
    }

    private bool isOrderByTeam;
}

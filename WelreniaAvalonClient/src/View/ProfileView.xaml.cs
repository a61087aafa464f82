/*
 * Code-behind for a profile screen that ties a ProfileViewModel, taken from the XAML DataContext,
 * to the user chosen in MainControlViewModel, and feeds it data and user input. Match scoreboards
 * and draft bans are fetched over HTTP, and the collections are then changed through the
 * application dispatcher. Mouse-wheel handlers ask the view model for more rows when a grid is
 * scrolled to its edge. Grid cells can be dragged onto the peer or foe areas to add filters, with
 * a popup following the pointer during the drag. A flag shared by the slider handlers holds back
 * group-size updates until a thumb drag ends.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.Web;
using RalvoZa.Controllers.Group;
using log4net;
using MahApps.Metro.Controls;
using ServiceStack;

#pragma warning disable CS1591

namespace Welrenia.Avalon.Client.View;

/// <summary>
///     Interaction logic for ProfileView.xaml
/// </summary>
public partial class ProfileView : UserControl
{
    /// <summary>
    /// Defaults to null; every change is copied into Model.SelectedUser by
    /// UserPropertyChangedCallback.
    /// </summary>
    public static readonly DependencyProperty SelectedUserProperty = DependencyProperty.Register("SelectedUser",
        typeof(UserItemModel), typeof(ProfileView), new PropertyMetadata(null, UserPropertyChangedCallback));

    /// <summary>
    /// Logger named after the declaring type, ProfileView.
    /// </summary>
    private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
    /// <summary>
    /// True from the slider thumb's DragStarted until DragCompleted, so ValueChanged skips the
    /// intermediate values of a drag.
    /// </summary>
    private bool _groupSizeDragStarted;
    /// <summary>
    /// Found lazily with FindChild on the first wheel event over the overview grid, then reused.
    /// </summary>
    private ScrollViewer _overviewScrollViewer;
    /// <summary>
    /// Same lazy cache as the overview field, for the scoreboard grid.
    /// </summary>
    private ScrollViewer _scoreboardScrollViewer;

    public ProfileView()
    {
        // Must run before DataContext is read, because the XAML sets the ProfileViewModel; if it
        // is not a ProfileViewModel, Model is null and the next line throws.
        InitializeComponent();
        Model = DataContext as ProfileViewModel;
        // Gives the view model a back-reference to this control.
        Model.View = this;
        // The profile shown follows MainControlViewModel.SelectedProfileUser (LoadProfile, ViewLastGameSummary).
        SetBinding(SelectedUserProperty, new System.Windows.Data.Binding(nameof(MainControlViewModel.SelectedProfileUser))
            { Source = MainControlViewModel.CurrentMainControlViewModel, Mode = System.Windows.Data.BindingMode.TwoWay });
    }

    public ProfileViewModel Model { get; }

    public UserItemModel SelectedUser
    {
        get { return (UserItemModel)GetValue(SelectedUserProperty); }
        set { SetValue(SelectedUserProperty, value); }
    }

    /// <summary>
    /// The binding to SelectedProfileUser makes this fire when the main control changes the
    /// profile; the new value is pushed on to the view model.
    /// </summary>
    private static void UserPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ProfileView control && control != null)
        {
            control.Model.SelectedUser = control.SelectedUser;
        }
    }

    /// <summary>
    /// Fetches the scoreboards of one match and loads the draft bans first, then shows the match
    /// details on the UI thread. If the response or its scoreboards are null, the UI is left
    /// unchanged. Exceptions propagate to the caller, and the web client is disposed either way.
    /// </summary>
    public async Task LoadMatchHistory(int matchId)
    {
        var cl = LoginService.Instance.GetDefaultWebAuthClient();
        try
        {
            var resp = await HttpUtil.Request<GetScoreboardsByMatchIdResponse>(cl,
                new GetScoreboardsByMatchId
                {
                    MatchId = matchId
                });
            if (resp?.Scoardboards != null)
            {
                await LoadDraftBans(resp);
            }

            // Invoke with an async lambda returns its Task, so awaiting it waits for the UI work
            // to finish.
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                if (resp?.Scoardboards != null)
                {
                    Model.DetailedMatchEntries.Clear();
                    Model.SelectedTabIndex = 0;
                    Model.IsMatchDetailsVisible = true;
                    // Rows are ordered by IsRedTeam descending, so rows with the higher value come
                    // first.
                    var list = resp.Scoardboards.ConvertTo<List<LegacyScoreboardItemModel>>().OrderByDescending(o => o.IsRedTeam).ToList();

                    // An existing selection is kept when it already belongs to this match;
                    // otherwise the first row is selected so the selection matches the rows shown.
                    if (Model.SelectedGameHistory == null || Model.SelectedGameHistory.MatchId != matchId)
                    {
                        var first = list?.FirstOrDefault();
                        if (first != null)
                        {
                            Model.SelectedGameHistory = first;
                        }
                    }

                    if (list != null)
                    {
                        // Only the first winning row gets IsShowingVictory, even if several rows
                        // have Victory set.
                        var victory = list.FirstOrDefault(o => o.Victory);
                        if (victory != null)
                        {
                            victory.IsShowingVictory = true;
                        }

                        Model.DetailedMatchEntries.AddRange(list);
                    }
                }
            });
        }
        finally
        {
            cl?.Dispose();
        }
    }

    /// <summary>
    /// Takes the DraftId from the first scoreboard; Guid.Empty means there is no draft and only
    /// clears Model.Bans. Exceptions are logged and not rethrown, so a ban failure does not stop
    /// LoadMatchHistory from showing the scoreboards.
    /// </summary>
    private async Task LoadDraftBans(GetScoreboardsByMatchIdResponse resp)
    {
        try
        {
            // Uses GetDefaultAuthClient, not the web client used for the scoreboards.
            using var cl = LoginService.Instance.GetDefaultAuthClient();
            var id = resp?.Scoardboards?.FirstOrDefault()?.DraftId ?? Guid.Empty;
            if (id != Guid.Empty)
            {
                var bans = await HttpUtil.Request<GetDraftBansResponse>(cl,
                    new GetDraftBans
                    {
                        DraftId = id
                    });
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    // Cleared before filling, so a failed or empty response leaves no bans from
                    // the previous match.
                    Model.Bans.Clear();
                    if (bans != null && bans.Success)
                    {
                        var voteBans = bans?.Bans;
                        if (voteBans != null && voteBans.Count > 0)
                        {
                            Model.Bans.AddRange(bans.Bans);
                        }
                    }
                });
            }
            else
            {
                await Application.Current.Dispatcher.Invoke(async () => { Model.Bans.Clear(); });
            }
        }
        catch (Exception e)
        {
            _log?.Warn(e);
        }
    }

    /// <summary>
    /// Acts only when a cell is double-clicked. The load runs on the thread pool because
    /// LoadMatchHistory sends its UI updates through the dispatcher itself; failures are logged
    /// here.
    /// </summary>
    private async void DoubleClickMatchOverview(object sender, MouseButtonEventArgs e)
    {
        try
        {
            if (sender is DataGridCell)
            {
                await Task.Run(async () =>
                {
                    if (Model.SelectedGameHistory != null)
                    {
                        var matchId = Model.SelectedGameHistory.MatchId;
                        await LoadMatchHistory(matchId);
                    }
                });
            }
        }
        catch (Exception ex)
        {
            _log?.Warn(ex);
        }
    }

    private void DoubleClickMatchDetailEventSetter_OnHandler(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement element)
        {
            // Opens the profile of the row's DataContext; the returned task is not awaited.
            Model.CmdLoadProfileCommand(element.DataContext).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Paging on the wheel: new rows are requested only when the wheel moves toward the end that
    /// receives them and the grid is already at that edge.
    /// </summary>
    private void DataGridOverview_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (sender is DataGrid dg)
        {
            // The grid counts as descending if any column is sorted descending.
            var isDesc = dg.Columns.Any(o => o.SortDirection == ListSortDirection.Descending);
            if (isDesc)
            {
                // A positive Delta is wheel-up; with a descending sort it moves away from the
                // paging edge and is ignored.
                if (e.Delta > 0)
                {
                    return;
                }
            }
            else
            {
                if (e.Delta < 0)
                {
                    return;
                }
            }

            if (_overviewScrollViewer == null)
            {
                _overviewScrollViewer = dg.FindChild<ScrollViewer>();
            }

            if (_overviewScrollViewer != null)
            {
                // Descending: this fires when the offset is at the bottom. Ascending: it fires
                // when the offset is at the top.
                var target = isDesc ? _overviewScrollViewer.ScrollableHeight : 0;
                // Exact comparison, so it fires only right at the edge; for example, descending
                // with ScrollableHeight 500, offset 500 and Delta -120 calls
                // CmdOpenOverviewCommand(true).
                if (_overviewScrollViewer.VerticalOffset == target)
                {
                    Model.CmdOpenOverviewCommand(true);
                }
            }
        }
    }

    /// <summary>
    /// Same edge and direction rules as the overview handler, but for the scoreboard grid, where
    /// reaching the edge calls CmdRefreshScoreboards(true).
    /// </summary>
    private void DataGridScoreboard_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (sender is DataGrid dg)
        {
            var isDesc = dg.Columns.Any(o => o.SortDirection == ListSortDirection.Descending);
            if (isDesc)
            {
                if (e.Delta > 0)
                {
                    return;
                }
            }
            else
            {
                if (e.Delta < 0)
                {
                    return;
                }
            }

            if (_scoreboardScrollViewer == null)
            {
                _scoreboardScrollViewer = dg.FindChild<ScrollViewer>();
            }

            if (_scoreboardScrollViewer != null)
            {
                var target = isDesc ? _scoreboardScrollViewer.ScrollableHeight : 0;
                if (_scoreboardScrollViewer.VerticalOffset == target)
                {
                    Model.CmdRefreshScoreboards(true);
                }
            }
        }
    }

    /// <summary>
    /// Handles a cell dropped onto a filter area; the area is known by its element Name. Drops onto
    /// a DataGrid itself are ignored.
    /// </summary>
    private void FilterItemDrop(object sender, DragEventArgs e)
    {
        try
        {
            if (sender is DataGrid dg)
            {
                return;
            }

            bool isPeer = false;
            bool isFoe = false;

            if (sender is FrameworkElement grid)
            {
                if (grid.Name == "AddPeersGrid")
                {
                    isPeer = true;
                }
                else if (grid.Name == "AddFoesGrid")
                {
                    isFoe = true;
                }
            }

            // The payload is the DataGridCell that MouseMoveEventSetter_OnHandler passed to
            // DoDragDrop.
            if (e?.Data?.GetData(typeof(DataGridCell)) is DataGridCell dgc)
            {
                // Class rows always add a class filter, whichever area they land on.
                if (dgc.DataContext is ArenaClassInformationItemModel classModel)
                {
                    Model.CmdAddClassFilterCommand(classModel);
                }
                else if (dgc.DataContext is FoeDataItemModel foeItem)
                {
                    // A foe row becomes a peer filter only when dropped on AddPeersGrid; on any
                    // other target it stays a foe filter.
                    if (isPeer)
                    {
                        Model.CmdAddPeerFilterCommand(foeItem);
                    }
                    else
                    {
                        Model.CmdAddFoeFilterCommand(foeItem);
                    }
                }
                else if (dgc.DataContext is PeerDataItemModel peerItem)
                {
                    // A peer row becomes a foe filter only when dropped on AddFoesGrid; otherwise
                    // it stays a peer filter.
                    if (isFoe)
                    {
                        Model.CmdAddFoeFilterCommand(peerItem);
                    }
                    else
                    {
                        Model.CmdAddPeerFilterCommand(peerItem);
                    }
                }

                e.Handled = true;
                e.Data.SetData(new object());
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Starts a drag while the left button is held over a cell, showing a popup bound to the cell's
    /// DataContext.
    /// </summary>
    private void MouseMoveEventSetter_OnHandler(object sender, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            if (sender is DataGridCell dgc)
            {
                Model.IsPopupVisible = true;
                Model.PopupItem = dgc.DataContext;
                // DoDragDrop blocks until the drop or cancel, so the popup is hidden again right
                // after the drag ends.
                DragDrop.DoDragDrop(dgc, dgc, DragDropEffects.Move);
                Model.IsPopupVisible = false;
                Model.PopupItem = null;
            }
        }
    }

    private void GiveFeedBackEventSetter_OnHandler(object sender, GiveFeedbackEventArgs fea)
    {
        try
        {
            // Turns off the system drag cursors so only the popup marks the drag.
            fea.UseDefaultCursors = false;
        }
        catch (Exception)
        {
        }
    }

    private void MainGridPreviewDragOver(object sender, DragEventArgs e)
    {
        if (Model.IsPopupVisible)
        {
            // Position relative to this control; for example, a pointer at (200, 100) puts the
            // popup at offsets (215, 115).
            var pos = e.GetPosition(this);
            var xOffset = 15; // Adjust as needed
            var yOffset = 15; // Adjust as needed
            ItemPopup.HorizontalOffset = pos.X + xOffset;
            ItemPopup.VerticalOffset = pos.Y + yOffset;
        }
    }

    /// <summary>
    /// When a tooltip is given a scoreboard row, that row's match history is loaded for the hover
    /// view; errors are ignored.
    /// </summary>
    private async void ScoreboardToolTipDataGrid_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            if (sender is ToolTip tip)
            {
                if (tip.DataContext is LegacyScoreboardItemModel row)
                {
                    await Model.LoadHoverMatchHistory(row.MatchId);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A double-clicked peer is added as a peer filter and a foe as a foe filter; other items are
    /// ignored.
    /// </summary>
    private void PlayerListDoubleClickEventSetter_OnHandler(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement lbi)
        {
            if (lbi.DataContext is PeerDataItemModel player)
            {
                Model.CmdAddPeerFilterCommand(player);
            }
            else if (lbi.DataContext is FoeDataItemModel foe)
            {
                Model.CmdAddFoeFilterCommand(foe);
            }
        }
    }

    /// <summary>
    /// On Enter, loads the match typed into the search box; a null or non-positive id does nothing,
    /// because a null int? compared with &gt; 0 is false.
    /// </summary>
    private async void MatchIdSearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            try
            {
                var matchFilterId = Model.MatchFilterId;
                if (matchFilterId > 0)
                {
                    // The search box is cleared before the request, and IsSearchingMatchId is
                    // reset in finally even if the request fails.
                    Model.IsSearchingMatchId = true;
                    Model.MatchFilterId = null;
                    using (var webCl = Model.LoginService.GetDefaultWebAuthClient())
                    {
                        var resp = await HttpUtil.Request<GetScoreboardsByMatchIdResponse>(webCl,
                            new GetScoreboardsByMatchId
                            {
                                MatchId = matchFilterId.Value
                            });
                        if (resp is {Success: true})
                        {
                            if (resp.Scoardboards != null)
                            {
                                var list = resp.Scoardboards.ConvertTo<List<LegacyScoreboardItemModel>>();
                                await Application.Current.Dispatcher.Invoke(async () =>
                                {
                                    // The signed-in user becomes the selected user, and the
                                    // entries are replaced with a new collection in server order,
                                    // with no sort, ban load or victory marking as in
                                    // LoadMatchHistory.
                                    Model.SelectedUser = Model.LoginService.MyUser;
                                    Model.SelectedGameHistory = list.FirstOrDefault();
                                    Model.DetailedMatchEntries = new ObservableCollection<LegacyScoreboardItemModel>(list);
                                    Model.IsMatchDetailsVisible = true;
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are only written to the console.
                Console.WriteLine(exception);
            }
            finally
            {
                Model.IsSearchingMatchId = false;
            }
        }
    }

    [SuppressMessage("ReSharper", "AsyncVoidMethod")]
    private async void StatsPageFrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            if (sender is FrameworkElement fe)
            {
                // Stats are refreshed only when the page is visible at load.
                if (fe.IsVisible)
                {
                    Model.UpdatePlayerStats();
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Commits the final slider value, truncated to int (3.7 becomes 3), and then ends the drag
    /// state.
    /// </summary>
    private void GroupSlider_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        try
        {
            if (sender is Slider sl)
            {
                if (Model?.ProfileSearchFilterOptions != null)
                {
                    Model.ProfileSearchFilterOptions.GroupSize = (int)sl.Value;
                }

                _groupSizeDragStarted = false;
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void GroupSlider_DragStarted(object sender, DragStartedEventArgs e)
    {
        _groupSizeDragStarted = true;
    }

    private void GroupSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        try
        {
            // Changes from clicks or keys apply at once; changes made during a thumb drag wait for
            // DragCompleted.
            if (sender is Slider sl)
            {
                // Changes while the slider is hidden are ignored, so they do not overwrite the
                // filter's group size.
                if (!sl.IsVisible)
                {
                    return;
                }

                if (!_groupSizeDragStarted)
                {
                    if (Model?.ProfileSearchFilterOptions != null)
                    {
                        Model.ProfileSearchFilterOptions.GroupSize = (int)e.NewValue;
                    }
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void CommentViewTooltip_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }
}

/*
 * Code-behind for the home user list. It passes the bound HomeView to its view model and drives a
 * pull-to-refresh gesture. Moving the mouse with the left button pressed inside the list hands the
 * drag to RefreshThumb. Each drag delta moves the thumb and sets a rotation, and releasing past 60
 * units refreshes the friends list. Enter inside the profile edit panel saves the name. Group
 * containers are checked as they load, and the friends view is refreshed when the categories are
 * not in strictly ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace Welrenia.Avalon.Client.View.Home;

/// <summary>
///     Interaction logic for HomeUserListView.xaml
/// </summary>
public partial class HomeUserListView
{
    /// <summary>
    /// When the property changes, the callback copies the new HomeView into the view model so the
    /// model can reach the home view.
    /// </summary>
    public static readonly DependencyProperty HomeViewProperty = DependencyProperty.Register("HomeView",
        typeof(HomeView),
        typeof(HomeUserListView), new PropertyMetadata(null, HomeViewPropertyChangedCallback));

    /// <summary>
    /// The thumb's vertical offset, clamped to 0 through 180 by the drag handler.
    /// </summary>
    private long m_dragTop;
    /// <summary>
    /// Blocks re-entry while the handler is suspended and waiting for a drag to finish.
    /// </summary>
    private bool m_inMouseMove;
    private bool m_isRefreshingGroups;
    /// <summary>
    /// Enum values cached once in a static field and shared by every instance.
    /// </summary>
    private static List<EUserCategory> m_categories;

    public HomeView HomeView
    {
        get => (HomeView) GetValue(HomeViewProperty);
        set => SetValue(HomeViewProperty, value);
    }

    public HomeUserListViewModel Model { get; }

    private static List<EUserCategory> Categories => m_categories ??=
        System.Enum.GetValues(typeof(EUserCategory)).OfType<EUserCategory>().ToList();

    public HomeUserListView()
    {
        InitializeComponent();
        // Model.View is dereferenced right away, so the markup must supply a HomeUserListViewModel
        // as the DataContext.
        Model = DataContext as HomeUserListViewModel;
        Model.View = this;
    }

    private static void HomeViewPropertyChangedCallback(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        var view = d as HomeUserListView;
        if (view is not null) view.Model.HomeView = view.HomeView;
    }

    private async void UserList_OnMouseMove(object sender, MouseEventArgs e)
    {
        if (m_inMouseMove)
            return;

        // Moves that start on a scroll bar or a thumb are ignored, so scrolling never starts a
        // refresh drag.
        if (e.OriginalSource is ScrollBar || e.OriginalSource is Thumb)
            return;

        if (!m_inMouseMove)
        {
            var pt = e.GetPosition(this);
            if (pt.X > 0 && pt.X < ActualWidth && e.LeftButton == MouseButtonState.Pressed)
            {
                m_inMouseMove = true;

                Model.IsRefreshRingVisible = true;
                Mouse.OverrideCursor = Cursors.None;
                Mouse.SetCursor(Cursors.None);

                // A synthesized left-button-down on RefreshThumb starts its drag. The handler then
                // polls every 100 ms until dragging stops, keeping the cursor hidden and the ring
                // shown until then.
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    e.Handled = false;
                    e = new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, e.Timestamp,
                        MouseButton.Left);
                    e.RoutedEvent = MouseLeftButtonDownEvent;
                    RefreshThumb.RaiseEvent(e);

                    // -waiting 100ms is needed for refresh thumb to start dragging.
                    await Task.Delay(100);

                    while (RefreshThumb.IsDragging) await Task.Delay(100);
                });

                e.Handled = true;

                Mouse.OverrideCursor = null;
                Model.IsRefreshRingVisible = false;
            }

            m_inMouseMove = false;
        }
    }

    private void RefreshThumb_OnDragCompleted(object sender, DragCompletedEventArgs e)
    {
        // For example, a final offset of 61 triggers a refresh and 60 does not. The offset,
        // rotation and thumb position are then reset to 0.
        if (m_dragTop > 60) Model.View.HomeView.Model?.RefreshFriends();

        m_dragTop = 0;
        Model.RefreshRotation = m_dragTop;

        Canvas.SetTop(RefreshThumb, m_dragTop);
    }

    private void RefreshThumb_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        // Fractions are truncated by the cast. Offset 170 plus a change of 25 clamps to 180,
        // giving rotation 360; offset 10 minus 30 clamps to 0.
        m_dragTop = (long) Math.Min(180, Math.Max(0, m_dragTop + e.VerticalChange));
        Model.RefreshRotation = m_dragTop * 2;

        Canvas.SetTop(RefreshThumb, m_dragTop);
    }

    private void EditProfilePanel_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Only Enter pressed while focus is inside the panel saves the name; the event is marked
        // handled after that.
        if (sender is FrameworkElement panel && panel.IsKeyboardFocusWithin && e.Key == Key.Enter)
        {
            Model.View.HomeView.Model?.CmdSaveNameCommand();
            e.Handled = true;
        }
    }

    private async void ExpanderElementLoaded(object sender, RoutedEventArgs e)
    {
        if (!m_isRefreshingGroups && FriendListItemControl.IsGrouping)
        {
            var groups = FriendListItemControl.FindChildren<GroupItem>(true).ToList();
            if (groups.Count > 1)
            {
                // Each group name is matched to a category by ordinal string compare. A container
                // that is not a group maps to None, and an unmatched name gets the enum's default
                // value.
                var categories = groups.Select(o =>
                {
                    var item = o.DataContext;
                    var group = item as CollectionViewGroup;
                    if (group != null)
                        return Categories.FirstOrDefault(c =>
                            string.Equals(c.ToString(), group.Name.ToString(), StringComparison.Ordinal));
                    return EUserCategory.None;
                }).ToList();
                
                var prevCategory = EUserCategory.None;
                var hasErrors = false;
                // Each category must be greater than the one before it, with None as the floor.
                // For example, the order A, C, B flags an error at B, and a repeated category
                // fails as well.
                foreach (var category in categories)
                    if (category > prevCategory)
                        prevCategory = category;
                    else
                    {
                        hasErrors = true;
                        break;
                    }

                if (hasErrors)
                {
                    // The flag stops other Loaded events from queueing a second refresh during the
                    // one-second wait. The finally block clears it even if the refresh throws.
                    m_isRefreshingGroups = true;
                    try
                    {
                        await Task.Delay(1000);
                        await ControlUtil.RefreshView(Model.HomeView.Model.FriendsViewSource);
                    }
                    finally
                    {
                        m_isRefreshingGroups = false;
                    }
                }
            }
        }
    }
}

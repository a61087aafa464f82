/*
 * Code-behind for a view that shows Discord voice channels with their users and lets the user drag
 * selected users from one channel onto another. A press on the list box restarts a one-shot 150 ms
 * timer. When the timer fires, the callback returns to the UI thread and, if the left button is
 * still held, starts a drag carrying every selected user across all channels. The drop handler
 * finds the channel item under the pointer and passes the dragged users to the view model's
 * MoveUsers. The item models keep each channel's users in a view sorted online first, and they
 * record when each user was selected, which the press handler uses to keep a multi-selection
 * intact.
 */
using Welrenia.Avalon.Client.Extensions;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Application = System.Windows.Application;
using ListBox = System.Windows.Controls.ListBox;

namespace Welrenia.Avalon.Client.View.Management
{
    public class DiscordManagementViewModelBindingProxy : TypedBindingProxy<DiscordManagementViewModel>
    {
        public DiscordManagementViewModelBindingProxy()
        {
        }
    }

    /// <summary>
    /// Interaction logic for DiscordManagementView.xaml
    /// </summary>
    public partial class DiscordManagementView
    {
        /// <summary>
        /// One-shot delay between a mouse press and the start of a drag; it is restarted by each
        /// press whose sender is not a ListBoxItem.
        /// </summary>
        private readonly System.Timers.Timer _clickTimer;

        public DiscordManagementView()
        {
            this.InitializeComponent();
            // Null if the DataContext at this point is not a DiscordManagementViewModel; the
            // handlers below mostly read Model through null-conditional access.
            this.Model = base.DataContext as DiscordManagementViewModel;
            base.Loaded += OnLoaded;

            _clickTimer = new System.Timers.Timer
            {
                AutoReset = false,
                Interval = 150
            };
            // Elapsed is raised off the UI thread, so the callback marshals its work through the
            // application dispatcher.
            _clickTimer.Elapsed += ClickListBoxCallback;
        }

        public DiscordManagementViewModel Model { get; set; }

        /// <summary>
        /// Maps a point in the list box to the data item whose container lies under it: starting at
        /// the hit-tested element, it climbs the visual tree until ItemFromContainer recognises an
        /// item container, and returns null if the climb reaches the list box itself or nothing is
        /// hit.
        /// </summary>
        private static object GetDataFromListBox(ListBox source, Point point)
        {
            if (source.InputHitTest(point) is UIElement element)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }
                    if (element == source)
                    {
                        return null;
                    }
                }

                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }

            return null;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                // Fetches the channel list once the view is loaded and visible; the task is not
                // awaited, so the handler returns at once.
                Model.CmdRefreshChannelsCommand().ConfigureAwait(false);
            }
        }

        private void ClickListBoxCallback(object state, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The drag starts only if the button is still down after the delay, so a short
                // click just selects.
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    // Collects selected users from every channel, not only the one pressed, so a
                    // selection spread over several channels is dragged together.
                    var selectedAvalonDiscordUserItemModels = Model?.Channels?.SelectMany(o => o.Users)?.Where(o => o.IsSelected)?.ToList();

                    if (selectedAvalonDiscordUserItemModels?.Count > 0)
                    {
                        // The payload is a List<AvalonDiscordUserItemModel>, the same type the
                        // drop handler asks GetData for.
                        DragDrop.DoDragDrop(this.ChannelListBox, selectedAvalonDiscordUserItemModels, DragDropEffects.Move);
                    }
                }
            });
        }

        private async void ChannelListBox_OnPreviewDrop(object sender, DragEventArgs e)
        {
            if (!e.Handled)
            {
                try
                {
                    // Marked handled with no effect first, so default drop processing is skipped
                    // whatever happens below.
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    var dragdata = e.Data.GetData(typeof(List<AvalonDiscordUserItemModel>));
                    if (sender as ListBox is { } target)
                    {
                        if (dragdata is List<AvalonDiscordUserItemModel> dragItems)
                        {
                            // Resolves the drop point to an item; only channel items are accepted,
                            // so drops on user rows or empty space do nothing.
                            var data = GetDataFromListBox(target, e.GetPosition(target));
                            if (data is AvalonDiscordChannelItemModel targetChannel)
                            {
                                // Skips the move when every dragged user is already in the target
                                // channel, for example when three users are dropped back onto
                                // their own channel.
                                if (dragItems.Any(o => o.VoiceChannel.Id != targetChannel.Id))
                                {
                                    await Model.MoveUsers(targetChannel, dragItems);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        private async void ChannelListBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem item)
            {
                if (!Keyboard.IsKeyDown(Key.LeftCtrl) &&
                    !Keyboard.IsKeyDown(Key.LeftShift))
                {
                    // The most recently selected user, by SelectedTime, among all selected users
                    // in all channels.
                    var lastSelectedUser = Model?.Channels?.SelectMany(o => o.Users)?.Where(o => o.IsSelected)?.OrderBy(o => o.SelectedTime)?.LastOrDefault();

                    if (ReferenceEquals(item.DataContext, lastSelectedUser))
                    {
                        // Swallowing the press on the most recently selected user stops the list
                        // box from collapsing the selection to that one item, so the whole set can
                        // still be dragged; with Ctrl or Shift held the normal handling runs.
                        e.Handled = true;
                    }
                }
            }
            else
            {
                // Stop then Start restarts the 150 ms countdown from this press.
                _clickTimer.Stop();
                _clickTimer.Start();
            }
        }

        private void ListBoxItemDoubleClickEventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            // A double-click clears the selection of every user in every channel.
            var selectedAvalonDiscordUserItemModels = Model?.Channels?.SelectMany(o => o.Users)?.Where(o => o.IsSelected)?.ToList();

            if (selectedAvalonDiscordUserItemModels != null)
            {
                foreach (var VARIABLE in selectedAvalonDiscordUserItemModels)
                {
                    VARIABLE.IsSelected = false;
                }
            }
        }
    }

    /// <summary>
    /// Channel item that holds its users along with a sorted view over them for display.
    /// </summary>
    public class AvalonDiscordChannelItemModel : AvalonDiscordChannel
    {
        public ObservableCollection<AvalonDiscordUserItemModel> Users
        {
            get;
            set;
        } = new ObservableCollection<AvalonDiscordUserItemModel>();

        public CollectionViewSource UsersViewSource { get; set; }

        public AvalonDiscordChannelItemModel()
        {
            var dataView = new CollectionViewSource
            {
                Source = this.Users
            };
            // Online users come first, then users are sorted alphabetically by display name within
            // each group.
            dataView.SortDescriptions.Add(new SortDescription(nameof(AvalonDiscordUserItemModel.IsOnline), ListSortDirection.Descending));
            dataView.SortDescriptions.Add(new SortDescription(nameof(AvalonDiscordUserItemModel.DisplayName), ListSortDirection.Ascending));
            this.UsersViewSource = dataView;
        }
    }

    public class AvalonDiscordUserItemModel : AvalonDiscordUser, INotifyPropertyChanged
    {
        /// <summary>
        /// Computed on each read from the User lookup below.
        /// </summary>
        public bool IsOnline => User != null;

        private bool _IsSelected;

        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                if (value == _IsSelected)
                {
                    return;
                }

                _IsSelected = value;

                if (value)
                {
                    // Stamped only when the user becomes selected; deselection keeps the old time,
                    // and the press handler orders only selected users.
                    SelectedTime = DateTimeOffset.UtcNow;
                }

                OnPropertyChanged(nameof(IsSelected));
            }
        }
        
        public DateTimeOffset SelectedTime { get; set; }

        /// <summary>
        /// Finds an online group user whose Username matches this Id's string form, ignoring case;
        /// null when no such user is online.
        /// </summary>
        public UserItemModel User => GroupService.Instance.Users.FirstOrDefault(o => o.IsOnline && string.Equals(o.Username, Id.ToString(), StringComparison.InvariantCultureIgnoreCase));

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

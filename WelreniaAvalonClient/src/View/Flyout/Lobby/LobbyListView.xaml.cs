/*
 * Code-behind for the lobby list. It forwards visibility changes to LobbyListViewModel's OnVisible
 * and OnHidden, and joins a lobby when a list item is double-clicked with the left button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Client.View.Flyout.Lobby
{
    /// <summary>
    /// Interaction logic for LobbyListView.xaml
    /// </summary>
    public partial class LobbyListView 
    {
        public LobbyListView()
        {
            InitializeComponent();

            IsVisibleChanged += OnIsVisibleChanged;
            // Read once, right after InitializeComponent. If the DataContext is set later or is
            // not a LobbyListViewModel, Model stays null.
            Model = DataContext as LobbyListViewModel;
        }

        public LobbyListViewModel Model { get; }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Model.OnVisible();
            }
            else
            {
                Model.OnHidden();
            }
        }

        /// <summary>
        /// An async void event handler. It joins only for a left-button double-click on a
        /// ListViewItem whose DataContext is a LobbyItemModel.
        /// </summary>
        private async void DoubleClickListItem(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            if (sender is ListViewItem listviewItem)
                if (listviewItem.DataContext is LobbyItemModel model)
                    await Model.CmdJoinLobbyCommand(model);
        }
    }
}

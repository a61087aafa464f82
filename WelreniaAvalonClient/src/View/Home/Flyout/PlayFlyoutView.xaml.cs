using System;
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Arena;
using Welrenia.Avalon.Client.View.Game;

namespace Welrenia.Avalon.Client.View.Home.Flyout
{
    /// <summary>
    /// Interaction logic for PlayFlyoutView.xaml
    /// </summary>
    public partial class PlayFlyoutView : UserControl
    {
        public PlayFlyoutViewModel Model { get; }

        public PlayFlyoutView()
        {
            this.InitializeComponent();
            // Relies on Prism's AutoWireViewModel having set the DataContext to a
            // PlayFlyoutViewModel during InitializeComponent. Otherwise Model is null and the next
            // line throws.
            this.Model = this.DataContext as PlayFlyoutViewModel;
            this.Model.View = this;
            
        }

        private void ExpanderListViewItem_OnSelected(object sender, RoutedEventArgs e)
        {
            // The items are their own containers and their position follows the enum order, the
            // same mapping the view model uses when it selects the item.
            this.Model.SelectedListIndex = (EPlayFlyoutSelectedIndex)this.ExpanderListView.Items.IndexOf(sender);
        }

        private async void PlayFlyoutDropDownOnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire while the element is hidden, so only a visible drop-down clears the
            // character filter and refreshes accounts.
            if (sender is FrameworkElement {IsVisible: true} control)
            {
                this.Model.MainControlViewModel.CharacterFilterText = "";

                // The account refresh goes through TaskThrottle with a 30-second window.
                await TaskThrottle.Throttle(() => this.Model.GameService.GameLoginSettings.CmdRefreshAccountsCommand(false), TimeSpan.FromSeconds(30));
            }
        }
    }
}

/*
 * Code-behind for the arena ready view. It takes its model from DataContext right after
 * InitializeComponent, so the DataContext must already be an AskReadyArenaViewModel there. It
 * links that model back to this view.
 */
using Welrenia.Avalon.Client.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using TaskThrottle = Welrenia.Avalon.Client.View.Arena.TaskThrottle;

namespace Welrenia.Avalon.Client.View.Arena
{
    /// <summary>
    ///     Interaction logic for AskReadyArenaView.xaml
    /// </summary>
    public partial class AskReadyArenaView : UserControl, IMultiView
    {
        public AskReadyArenaView()
        {
            InitializeComponent();
            Model = DataContext as AskReadyArenaViewModel;
            Model.View = this;
        }

        public AskReadyArenaViewModel Model { get; }

        private async void PlayerCharacterSelectDropDown_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs only for a visible dropdown. It refreshes accounts through TaskThrottle with a
            // 30-second window.
            if (sender is FrameworkElement { IsVisible: true })
                // Throttle to once every 30 seconds
                await TaskThrottle.Throttle(() => Model.GameService.GameLoginSettings.CmdRefreshAccountsCommand(), TimeSpan.FromSeconds(30));
        }
    }
}

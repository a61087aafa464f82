/*
 * Pairs a user control with a view model that exposes two services for binding. The game service
 * can be replaced later and then notifies bindings; the overlay information service is fixed at
 * construction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Arena
{
    /// <summary>
    /// Interaction logic for PlayerSummaryView.xaml
    /// </summary>
    public partial class PlayerSummaryView : UserControl
    {
        public PlayerSummaryView()
        {
            InitializeComponent();
            // Reads DataContext once, right after the XAML is loaded. Model stays null unless the
            // markup itself set a matching data context, and a data context assigned later does
            // not update it.
            Model = DataContext as PlayerSummaryViewModel;
        }



        public PlayerSummaryViewModel Model { get; set; }
    }

    public class PlayerSummaryViewModel : INotifyPropertyChanged
    {
        public PlayerSummaryViewModel(Services.GameService gameService, Services.PlayerOverlayInformationService playerOverlayInformationService)
        {
            // Writes the backing field directly, so construction raises no PropertyChanged.
            _gameService = gameService;
            PlayerOverlayInformationService = playerOverlayInformationService;
        }
        
        private Services.GameService _gameService;
        public Services.GameService GameService
        {
            get => _gameService;
            set
            {
                // Uses object.Equals, so assigning an equal instance raises no notification.
                if (Equals(value, _gameService)) return;
                _gameService = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Health, power, endurance and the target, read from the game's memory.
        /// </summary>
        public Services.PlayerOverlayInformationService PlayerOverlayInformationService { get; }







        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the old under the type's
        /// default comparer. Otherwise it stores the value and notifies under the calling
        /// property's name.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

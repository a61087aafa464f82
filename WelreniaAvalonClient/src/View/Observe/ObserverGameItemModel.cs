/*
 * Holds one observable game entry for data binding: its title, region name, arena id and instance
 * number, plus the observer ids and the two team member id lists. ObserverListViewModel builds
 * these entries by mapping server game records, and list views bind to them. Each setter returns
 * early on an equal value; otherwise it stores the new value and raises PropertyChanged named
 * after the property, so bound controls refresh only on real changes.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View.Observe
{
    public class ObserverGameItemModel : IObserverGame, INotifyPropertyChanged
    {
        private string _gameTitle;
        /// <summary>
        /// The id lists start as empty ObservableCollection instances, so they are non-null until a
        /// setter replaces them.
        /// </summary>
        private IEnumerable<Guid> _observerIds = new ObservableCollection<Guid>();
        private IEnumerable<Guid> _primaryTeamUsers = new ObservableCollection<Guid>();
        private IEnumerable<Guid> _secondaryTeamUsers = new ObservableCollection<Guid>();
        private string _regionName;
        private Guid _arenaId;
        private ushort _arenaInstanceId;

        public event PropertyChangedEventHandler? PropertyChanged;

        public string GameTitle
        {
            get => _gameTitle;
            set
            {
                if (value == _gameTitle) return;
                _gameTitle = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(GameTitle));
            }
        }

        public IEnumerable<Guid> ObserverIds
        {
            get => _observerIds;
            set
            {
                // object.Equals on collections compares references, so assigning a new list with
                // the same ids still notifies, while adding to or removing from the current list
                // raises nothing from this setter.
                if (object.Equals(value, _observerIds)) return;
                _observerIds = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<Guid> PrimaryTeamUsers
        {
            get => _primaryTeamUsers;
            set
            {
                if (object.Equals(value, _primaryTeamUsers)) return;
                _primaryTeamUsers = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<Guid> SecondaryTeamUsers
        {
            get => _secondaryTeamUsers;
            set
            {
                if (object.Equals(value, _secondaryTeamUsers)) return;
                _secondaryTeamUsers = value;
                OnPropertyChanged();
            }
        }

        public string RegionName
        {
            get => _regionName;
            set
            {
                if (value == _regionName) return;
                _regionName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Guid is a value type, so Equals compares the id value and assigning the same id raises
        /// no notification.
        /// </summary>
        public Guid ArenaId
        {
            get => _arenaId;
            set
            {
                if (value.Equals(_arenaId)) return;
                _arenaId = value;
                OnPropertyChanged();
            }
        }

        public ushort ArenaInstanceId
        {
            get => _arenaInstanceId;
            set
            {
                if (value == _arenaInstanceId) return;
                _arenaInstanceId = value;
                OnPropertyChanged();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and notifies only when the default comparer finds it different from the
        /// field, then returns true; it returns false, leaving the field unchanged, when the values
        /// are equal.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

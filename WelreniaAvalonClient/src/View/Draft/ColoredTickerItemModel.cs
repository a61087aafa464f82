/*
 * Holds the captain number, team number and first-captain flag for one ticker item. Each setter
 * raises PropertyChanged only when its value actually changes, so bindings follow the assignment
 * without redundant refreshes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View.Draft
{
    public class ColoredTickerItemModel : INotifyPropertyChanged
    {
        public int Captain
        {
            get => _captain;
            set
            {
                // Equal values return early, so setting the same captain twice sends one event at
                // most.
                if (value == _captain) return;
                _captain = value;
                OnPropertyChanged();
            }
        }

        public bool FirstCaptain
        {
            get => _firstCaptain;
            set
            {
                if (value == _firstCaptain) return;
                _firstCaptain = value;
                OnPropertyChanged();
            }
        }

        public int Team
        {
            get => _team;
            set
            {
                if (value == _team) return;
                _team = value;
                OnPropertyChanged();
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns whether the field changed; when the default comparer finds the values equal,
        /// nothing is stored or raised.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private int _captain;
        private bool _firstCaptain;
        private int _team;


    }
}

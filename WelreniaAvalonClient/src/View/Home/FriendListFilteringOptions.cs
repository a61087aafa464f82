/*
 * Holds the friend list ordering choice, which starts as ordering by last online. Changing it
 * raises PropertyChanged and then FriendListRefreshRequired with the new value, so subscribers can
 * rebuild the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Animation;

namespace Welrenia.Avalon.Client.View.Home
{
    public class FriendListFilteringOptions : INotifyPropertyChanged
    {
        private bool _isOrderingByLastOnline = true;
        public bool IsOrderingByLastOnline
        {
            get => this._isOrderingByLastOnline;
            set
            {
                if (value == this._isOrderingByLastOnline) return;
                this._isOrderingByLastOnline = value;
                this.OnPropertyChanged();
                // Fires only on a real change, after PropertyChanged, and passes the new value.
                // For example, switching from true to false invokes the handlers with false.
                this.FriendListRefreshRequired?.Invoke(value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action<bool> FriendListRefreshRequired;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }
}

/*
 * A bindable log entry holding a message text and a timestamp, where each property raises
 * PropertyChanged only when its value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View.Logs
{
    public class LogItemModel : INotifyPropertyChanged
    {
        private DateTimeOffset _dateTime;
        private string _message;

        public DateTimeOffset DateTime
        {
            get => _dateTime;
            set
            {
                // DateTimeOffset.Equals compares the instant, so the same moment with a different
                // offset counts as unchanged and raises no event.
                if (value.Equals(_dateTime)) return;
                _dateTime = value;
                OnPropertyChanged(nameof(DateTime));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (value == _message) return;
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the default comparer finds the values equal;
        /// otherwise it stores the value and notifies under the caller's member name.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }
}

/*
 * Holds one class's record for a player: class number, wins, losses, total games and when the
 * class was last played. It raises PropertyChanged when any of these changes, so bound views
 * refresh. It also implements ILegacyClassInformationItemModel, so it can be used wherever that
 * interface is expected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View.Draft
{
    public class LegacyClassInformationItemModel : INotifyPropertyChanged, ILegacyClassInformationItemModel
    {
        public DateTimeOffset LastPlayed
        {
            get => _lastPlayed;
            set
            {
                // DateTimeOffset.Equals compares the instant, so the same moment expressed with a
                // different offset counts as unchanged and raises nothing.
                if (value.Equals(_lastPlayed)) return;
                _lastPlayed = value;
                OnPropertyChanged();
                OnPropertyChanged();
            }
        }

        public int Losses
        {
            get => _losses;
            set
            {
                if (value == _losses) return;
                _losses = value;
                OnPropertyChanged();
                OnPropertyChanged();
            }
        }

        public int Wins
        {
            get => _wins;
            set
            {
                if (value == _wins) return;
                _wins = value;
                OnPropertyChanged();
                OnPropertyChanged();
            }
        }

        public int ClassId
        {
            get => _classId;
            set
            {
                if (value == _classId) return;
                _classId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stored on its own; nothing here keeps it equal to Wins plus Losses, so whoever fills the
        /// model must set all three.
        /// </summary>
        public int TotalGames
        {
            get => _totalGames;
            set
            {
                if (value == _totalGames) return;
                _totalGames = value;
                OnPropertyChanged();
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false without storing or raising when the default comparer finds the values
        /// equal, and true after storing and notifying.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private DateTimeOffset _lastPlayed;
        private int _losses;
        private int _wins;
        private int _classId;
        private int _totalGames;
    }
}

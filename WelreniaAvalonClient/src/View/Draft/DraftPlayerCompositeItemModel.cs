/*
 * Backs one drafted player's entry: the player's id, overall arena record, per-class records, the
 * currently selected class record and scoreboards, with win percentages derived as text. Setters
 * raise PropertyChanged only on a real change. The two setters that feed a percentage also raise
 * that percentage's name so its binding refreshes. The matching user is not stored but is looked
 * up from the group service's user list on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Communication.DataObject.Web;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Client.View.Draft
{
    public class DraftPlayerCompositeItemModel : INotifyPropertyChanged
    {
        public ArenaPlayedInformation ArenaPlayed
        {
            get => _arenaPlayed;
            set
            {
                if (Equals(value, _arenaPlayed)) return;
                _arenaPlayed = value;
                OnPropertyChanged();
                // TotalWinPercentage has no setter of its own, so this extra notification is what
                // refreshes its binding when the record is replaced.
                OnPropertyChanged(nameof(TotalWinPercentage));
            }
        }

        public ObservableCollection<ArenaClassInformationItemModel> ClassPlayedData
        {
            get => _classPlayedData;
            set
            {
                if (Equals(value, _classPlayedData)) return;
                _classPlayedData = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (value == _isLoading) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Searches GroupService.Instance.Users by UserId on each read and yields null when no user
        /// matches. The result follows the list's current contents rather than a cached value.
        /// </summary>
        public UserItemModel ResolvedUser
        {
            get
            {
                return GroupService.Instance.Users.FirstOrDefault(o =>
                    o.UserId == UserId);
            }
        }

        public ObservableCollection<LegacyScoreboardItemModel> Scoreboards
        {
            get => _scoreboards;
            set
            {
                if (Equals(value, _scoreboards)) return;
                _scoreboards = value;
                OnPropertyChanged();
            }
        }

        public ArenaClassInformation SelectedClassInformation
        {
            get => _selectedClassInformation;
            set
            {
                if (Equals(value, _selectedClassInformation)) return;
                _selectedClassInformation = value;
                OnPropertyChanged();
                // Keeps the class percentage text in step with the selected record, as ArenaPlayed
                // does for the overall one.
                OnPropertyChanged(nameof(TotalClassWinPercentage));
            }
        }

        public string TotalClassWinPercentage
        {
            get
            {
                if (SelectedClassInformation != null)
                {
                    // Casting the divisor makes this a floating-point division. For example, 3
                    // wins in 4 games gives 0.75, which the P format shows with two decimals, as
                    // 75.00% under en-US.
                    var winPercentage = SelectedClassInformation.Wins / (double)SelectedClassInformation.TotalGames;
                    return $"{winPercentage:P}";
                }
                // An empty string, not 0%, is shown while no class is selected.
                return "";
            }
        }

        public string TotalWinPercentage
        {
            get
            {
                if (ArenaPlayed != null)
                {
                    var winPercentage = ArenaPlayed.TotalWins / (double)ArenaPlayed.TotalGames;
                    return $"{winPercentage:P}";
                }
                // Likewise empty while no arena record is loaded.
                return "";
            }
        }

        public Guid UserId
        {
            get => _userId;
            set
            {
                // Guid compares by value, so a copy of the same id raises nothing.
                if (value.Equals(_userId)) return;
                _userId = value;
                OnPropertyChanged();
            }
        }





        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        private ArenaPlayedInformation _arenaPlayed;
        private ObservableCollection<ArenaClassInformationItemModel> _classPlayedData = new ObservableCollection<ArenaClassInformationItemModel>();
        private bool _isLoading;
        private ObservableCollection<LegacyScoreboardItemModel> _scoreboards = new ObservableCollection<LegacyScoreboardItemModel>();
        private ArenaClassInformation _selectedClassInformation;
        private Guid _userId;
    }
}

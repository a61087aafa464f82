/*
 * Holds the filter choices for a profile search as bindable state: class type and realm, a
 * group-size comparison, minimum match counts, a search range kind and a set of class ids. Each
 * scalar property raises PropertyChanged only when the new value differs from the stored one.
 * FilteredClasses is an ObservableCollection, so additions and removals are reported by the
 * collection itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.View.Classes;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View
{
    public class ProfileSearchFilterOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at the enum's default zero value, as does SearchRangeType, while Realm starts at
        /// Any.
        /// </summary>
        private Welrenia.Avalon.Client.View.Classes.EClassTypeSearch _classType;

        /// <summary>
        /// Group size defaults to 0 paired with GreaterThanOrEqual, so the default pair reads as a
        /// size of at least 0. Either part may be null.
        /// </summary>
        private int? _groupSize = 0;
        private ENumberMatchType? _groupSizeType = ENumberMatchType.GreaterThanOrEqual;
        private int _minimumOverviewMatchCount;
        private int _minimumPlayerMatchCount;
        private EClassRealmSearch _realm = EClassRealmSearch.Any;
        private ESearchRangeType _searchRangeType;

        public EClassTypeSearch ClassType {
            get { return _classType; }
            set {
                if (value == _classType) {
                    return;
                }

                _classType = value;
                OnPropertyChanged();
            }
        }

        public int? GroupSize {
            get { return _groupSize; }
            set {
                // This is a lifted nullable comparison: null equals null, so setting null twice
                // raises one notification, and null against a number counts as a change.
                if (value == _groupSize) {
                    return;
                }

                _groupSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the ENumberMatchType kind that GroupSizeDataTemplateSelector picks a template for.
        /// </summary>
        public ENumberMatchType? GroupSizeType {
            get { return _groupSizeType; }
            set {
                if (value == _groupSizeType) {
                    return;
                }

                _groupSizeType = value;
                OnPropertyChanged();
            }
        }

        public int MinimumOverviewMatchCount {
            get { return _minimumOverviewMatchCount; }
            set {
                if (value == _minimumOverviewMatchCount) {
                    return;
                }

                _minimumOverviewMatchCount = value;
                OnPropertyChanged();
            }
        }

        public int MinimumPlayerMatchCount {
            get { return _minimumPlayerMatchCount; }
            set {
                if (value == _minimumPlayerMatchCount) {
                    return;
                }

                _minimumPlayerMatchCount = value;
                OnPropertyChanged();
            }
        }

        public EClassRealmSearch Realm {
            get { return _realm; }
            set {
                if (value == _realm) {
                    return;
                }

                _realm = value;
                OnPropertyChanged();
            }
        }

        public ESearchRangeType SearchRangeType {
            get { return _searchRangeType; }
            set {
                if (value == _searchRangeType) {
                    return;
                }

                _searchRangeType = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Replacing the whole collection through this setter raises no PropertyChanged.
        /// </summary>
        public ObservableCollection<int> FilteredClasses { get; set; } = new ObservableCollection<int>();

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Generic form of the setter pattern. It compares with the default equality comparer,
        /// assigns, notifies and returns whether anything changed.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null) {
            if (EqualityComparer<T>.Default.Equals(field, value)) {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

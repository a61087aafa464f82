/*
 * Backs one selectable class entry in the draft. It holds the class, its selection, ban,
 * availability and loading flags, and the stats and scoreboards shown for it, and raises
 * PropertyChanged from each setter whose value changes. The realm is not stored but is derived
 * from the class on every read, through a fixed table of class names. Scoreboards starts as an
 * empty collection and IsAvailable starts true, so a fresh item is listed as available with
 * nothing loaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.Web;
using Welrenia.Avalon.Client.Enum;
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Client.View.Draft
{
    public class ClassCompositeItemModel : INotifyPropertyChanged
    {
        public ArenaPlayedInformation ArenaPlayed
        {
            get => _arenaPlayed;
            set
            {
                // Uses object.Equals, so assigning an equal instance raises nothing.
                if (Equals(value, _arenaPlayed)) return;
                _arenaPlayed = value;
                OnPropertyChanged();
            }
        }

        public EAvalonValidClassBans Class
        {
            get => _class;
            set
            {
                // Compares by enum value. Only Class is announced here; ClassString and Realm are
                // recomputed whenever a binding next reads them.
                if (value == _class) return;
                _class = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Uses the enum member name, so the text follows the enum's spelling exactly, for example
        /// Bainshee.
        /// </summary>
        public string ClassString { get => Class.ToString();  }

        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                if (value == _isAvailable) return;
                _isAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsBanned
        {
            get => _isBanned;
            set
            {
                if (value == _isBanned) return;
                _isBanned = value;
                OnPropertyChanged();
            }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (value == _isChecked) return;
                _isChecked = value;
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
        /// Computed through GetClassRealm on each read; it has no setter and no notification of its
        /// own.
        /// </summary>
        public ERealm Realm { get=> GetClassRealm();
            
        }

        /// <summary>
        /// Replacing the collection raises Scoreboards, while items added to or removed from it are
        /// reported by the ObservableCollection itself.
        /// </summary>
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

        /// <summary>
        /// Maps each class to its home realm by listing class names per realm: twelve go to Albion,
        /// eleven to Midgard and thirteen to Hibernia, and Other maps to ERealm.None. For example,
        /// Valewalker returns Hibernia and Skald returns Midgard.
        /// </summary>
        private ERealm GetClassRealm()
        {
            switch (Class)
            {
                case EAvalonValidClassBans.Armsman:
                case EAvalonValidClassBans.Cabalist:
                case EAvalonValidClassBans.Cleric:
                case EAvalonValidClassBans.Friar:
                case EAvalonValidClassBans.Heretic:
                case EAvalonValidClassBans.Mercenary:
                case EAvalonValidClassBans.Minstrel:
                case EAvalonValidClassBans.Paladin:
                case EAvalonValidClassBans.Reaver:
                case EAvalonValidClassBans.Sorcerer:
                case EAvalonValidClassBans.Theurgist:
                case EAvalonValidClassBans.Wizard:
                    return ERealm.Albion;
                case EAvalonValidClassBans.Berserker:
                case EAvalonValidClassBans.Bonedancer:
                case EAvalonValidClassBans.Healer:
                case EAvalonValidClassBans.Runemaster:
                case EAvalonValidClassBans.Savage:
                case EAvalonValidClassBans.Shaman:
                case EAvalonValidClassBans.Skald:
                case EAvalonValidClassBans.Spiritmaster:
                case EAvalonValidClassBans.Thane:
                case EAvalonValidClassBans.Valkyrie:
                case EAvalonValidClassBans.Warrior:
                    return ERealm.Midgard;
                case EAvalonValidClassBans.Animist:
                case EAvalonValidClassBans.Bainshee:
                case EAvalonValidClassBans.Bard:
                case EAvalonValidClassBans.Blademaster:
                case EAvalonValidClassBans.Champion:
                case EAvalonValidClassBans.Druid:
                case EAvalonValidClassBans.Eldritch:
                case EAvalonValidClassBans.Enchanter:
                case EAvalonValidClassBans.Hero:
                case EAvalonValidClassBans.Mentalist:
                case EAvalonValidClassBans.Vampiir:
                case EAvalonValidClassBans.Valewalker:
                case EAvalonValidClassBans.Warden:
                    return ERealm.Hibernia;
                case EAvalonValidClassBans.Other:
                    return ERealm.None;
                // Any value not listed, such as a number outside the named members, gets
                // default(ERealm), the member whose value is zero.
                default:
                    return default;
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This helper reports through its return value whether anything changed: false with no
        /// event when the default comparer finds the values equal.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        private ArenaPlayedInformation _arenaPlayed;
        private EAvalonValidClassBans _class;
        private bool _isAvailable = true;
        private bool _isBanned;
        private bool _isChecked;
        private bool _isLoading;
        private ObservableCollection<LegacyScoreboardItemModel> _scoreboards = new ObservableCollection<LegacyScoreboardItemModel>();
    }
}

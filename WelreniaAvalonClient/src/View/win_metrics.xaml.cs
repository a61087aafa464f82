/*
 * Holds the figures for one scoreboard summary row shown in a bound view, and tells listeners
 * whenever one of them changes. Each value has a private backing field and a public property. The
 * property's setter stores the new value and raises PropertyChanged with its own name only when
 * the value really differs. Averages and maxima are kept as strings, so whoever assigns them does
 * any number formatting. Each maximum may also carry a nullable ECharacterClass for the class that
 * reached it. All change notices go through OnPropertyChanged, and SetField does the same compare,
 * assign and notify steps in one generic call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Enum;

namespace Welrenia.Avalon.Client.View
{

    /// <summary>
    /// Implements INotifyPropertyChanged so a binding engine can refresh the displayed text when a
    /// property is reassigned.
    /// </summary>
    public class ScoreboardAverageItemModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field that starts as null, so the first assignment of any non-null text raises a
        /// change.
        /// </summary>
        private string averageCc;
        public string AverageCc
        {
            get => averageCc;
            set
            {
                // String != compares contents, so assigning equal text, or null over null, raises
                // no event. The field is written before the event fires, so handlers that read
                // AverageCc see the new value.
                if (value != averageCc)
                {
                    averageCc = value;
                    OnPropertyChanged(nameof(AverageCc));
                }
            }
        }

        private string averageDamage;
        public string AverageDamage
        {
            get => averageDamage;
            set
            {
                if (value != averageDamage)
                {
                    averageDamage = value;
                    OnPropertyChanged(nameof(AverageDamage));
                }
            }
        }

        private string averageDuration;
        public string AverageDuration
        {
            get => averageDuration;
            set
            {
                if (value != averageDuration)
                {
                    averageDuration = value;
                    OnPropertyChanged(nameof(AverageDuration));
                }
            }
        }
        private string averageHeal;
        public string AverageHeal
        {
            get => averageHeal;
            set
            {
                if (value != averageHeal)
                {
                    averageHeal = value;
                    OnPropertyChanged(nameof(AverageHeal));
                }
            }
        }

        private string averageKills;
        public string AverageKills
        {
            get => averageKills;
            set
            {
                if (value != averageKills)
                {
                    averageKills = value;
                    OnPropertyChanged(nameof(AverageKills));
                }
            }
        }

        private string averageTaken;
        public string AverageTaken
        {
            get => averageTaken;
            set
            {
                if (value != averageTaken)
                {
                    averageTaken = value;
                    OnPropertyChanged(nameof(AverageTaken));
                }
            }
        }

        private string averageWinrate;
        public string AverageWinrate
        {
            get => averageWinrate;
            set
            {
                if (value != averageWinrate)
                {
                    averageWinrate = value;
                    OnPropertyChanged(nameof(AverageWinrate));
                }
            }
        }
        /// <summary>
        /// Each maximum is paired with a class property, such as MaxCc with MaxCcClass. Each side
        /// is set and notified on its own, so a listener can see a new value beside the old class
        /// until the caller sets the second property.
        /// </summary>
        private string maxCC;
        public string MaxCc
        {
            get => maxCC;
            set
            {
                if (value != maxCC)
                {
                    maxCC = value;
                    OnPropertyChanged(nameof(MaxCc));
                }
            }
        }

        //max cc class 
        private ECharacterClass? maxCCClass;
        /// <summary>
        /// Null means no class is recorded. The lifted != treats two nulls as equal, so clearing a
        /// class that is already cleared raises nothing.
        /// </summary>
        public ECharacterClass? MaxCcClass
        {
            get => maxCCClass;
            set
            {
                if (maxCCClass != value)
                {
                    maxCCClass = value;
                    OnPropertyChanged(nameof(MaxCcClass));
                }
            }
        }

        //max damage class
        private string maxDamage;
        public string MaxDamage
        {
            get => maxDamage;
            set
            {
                if (value != maxDamage)
                {
                    maxDamage = value;
                    OnPropertyChanged(nameof(MaxDamage));
                }
            }
        }
        private ECharacterClass? maxDamageClass;
        public ECharacterClass? MaxDamageClass
        {
            get => maxDamageClass;
            set
            {
                if (maxDamageClass != value)
                {
                    maxDamageClass = value;
                    OnPropertyChanged(nameof(MaxDamageClass));
                }
            }
        }

        private string maxDuration;
        public string MaxDuration
        {
            get => maxDuration;
            set
            {
                if (value != maxDuration)
                {
                    maxDuration = value;
                    OnPropertyChanged(nameof(MaxDuration));
                }
            }
        }

        private ECharacterClass? maxDurationClass;
        public ECharacterClass? MaxDurationClass
        {
            get => maxDurationClass;
            set
            {
                if (maxDurationClass != value)
                {
                    maxDurationClass = value;
                    OnPropertyChanged(nameof(MaxDurationClass));
                }
            }
        }

        private string maxHeal;
        public string MaxHeal
        {
            get => maxHeal;
            set
            {
                if (value != maxHeal)
                {
                    maxHeal = value;
                    OnPropertyChanged(nameof(MaxHeal));
                }
            }
        }

        private ECharacterClass? maxHealClass;
        public ECharacterClass? MaxHealClass
        {
            get => maxHealClass;
            set
            {
                if (maxHealClass != value)
                {
                    maxHealClass = value;
                    OnPropertyChanged(nameof(MaxHealClass));
                }
            }
        }

        //max kills
        private ECharacterClass? maxKillClass;
        public ECharacterClass? MaxKillClass
        {
            get => maxKillClass;
            set
            {
                if (maxKillClass != value)
                {
                    maxKillClass = value;
                    OnPropertyChanged(nameof(MaxKillClass));
                }
            }
        }

        private string maxKills;
        public string MaxKills
        {
            get => maxKills;
            set
            {
                if (value != maxKills)
                {
                    maxKills = value;
                    OnPropertyChanged(nameof(MaxKills));
                }
            }
        }

        //max taken
        private string maxTaken;
        public string MaxTaken
        {
            get => maxTaken;
            set
            {
                if (value != maxTaken)
                {
                    maxTaken = value;
                    OnPropertyChanged(nameof(MaxTaken));
                }
            }
        }

        private ECharacterClass? maxTakenClass;
        public ECharacterClass? MaxTakenClass
        {
            get => maxTakenClass;
            set
            {
                if (maxTakenClass != value)
                {
                    maxTakenClass = value;
                    OnPropertyChanged(nameof(MaxTakenClass));
                }
            }
        }

		/// <summary>
		/// Stays null until a handler subscribes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Sends the given name unchanged. The setters above pass nameof values themselves instead
		/// of relying on CallerMemberName.
		/// </summary>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The null-conditional call makes raising a change with no subscribers do nothing, and
			// the sender is always this model.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Generic form of the setters above. It returns false and leaves the field untouched when
		/// the values are equal; otherwise it assigns through the ref and notifies. When called
		/// inside a property setter, CallerMemberName supplies that property's name, so
		/// SetField(ref maxKills, value) inside MaxKills raises "MaxKills".
		/// </summary>
		protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			// The default comparer handles nulls, so when T is ECharacterClass? two null values
			// compare equal and the method returns false without notifying.
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			OnPropertyChanged(propertyName);
			// True tells the caller that a notification was raised, so it can run follow-up work
			// only on real changes.
			return true;
		}
	}
}

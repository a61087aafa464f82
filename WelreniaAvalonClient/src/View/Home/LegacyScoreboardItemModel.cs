/*
 * Holds one player's row of a legacy scoreboard as a bindable object. Each setter returns early
 * when the value is unchanged, and otherwise stores it and raises PropertyChanged under its own
 * name. Read-only properties derived from stored data are kept current by the setters they depend
 * on, which also raise their change events: Class raises ResolvedClass, Team raises IsRedTeam, and
 * AverageRating raises the five IsAbove flags. UserId and the computed properties keep no
 * notifying state of their own.
 */
using Welrenia.Avalon.Client.Enum;
using Welrenia.Avalon.Communication.DataObject.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
namespace Welrenia.Avalon.Client.View.Home
{
    public class LegacyScoreboardItemModel : INotifyPropertyChanged, IApiLegacyScoreboard, ILegacyScoreboard
    {
        public string GameName
        {
            get
            {
                return _gameName;
            }
            set
            {
                if (value == _gameName)
                    return;
                _gameName = value;
                OnPropertyChanged();
            }
        }
        public bool IsDummy
        {
            get
            {
                return _isDummy;
            }
            set
            {
                if (value == _isDummy)
                    return;
                _isDummy = value;
                OnPropertyChanged();
            }
        }
        public bool IsRedTeam
        {
            get
            {
                // Only a Team whose first character is a lowercase 'r' counts, because the char
                // comparison is case-sensitive. "red" gives true and "Red" gives false, and a null
                // or empty Team gives false.
                return (Team?.StartsWith('r') ?? false);
            }
        }
        public bool IsShowingVictory
        {
            get
            {
                return _isShowingVictory;
            }
            set
            {
                if (value == _isShowingVictory)
                    return;
                _isShowingVictory = value;
                OnPropertyChanged();
            }
        }
        public ECharacterClass ResolvedClass
        {
            get
            {
                // Scans every ECharacterClass value for the one whose name equals Class ignoring
                // case, so a Class string that differs from a member name only in letter case
                // still resolves. When Class is null or matches no name, FirstOrDefault yields the
                // enum's default (zero) value instead of throwing.
                return System.Enum.GetValues(typeof(ECharacterClass)).OfType<ECharacterClass>().FirstOrDefault(o => o.ToString().Equals(Class, StringComparison.InvariantCultureIgnoreCase));
            }
        }
        public string VictoryString
        {
            get
            {
                // Computed from Victory on every read, with no backing field.
                return Victory ? "W" : "L";
            }
        }
        private string _gameName;
        private bool _isDummy = false;
        private bool _isShowingVictory = false;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling setter's name, so setters call this
        /// with no argument and pass nameof only for derived properties.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns whether the value changed, so a setter can raise events for dependent properties
        /// only on a real change, as AverageRating does. EqualityComparer&lt;T&gt;.Default compares
        /// strings by ordinal value and nullable values by content.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #region IApiLegacyScoreboard Implementation

        public Guid? DraftId
        {
            get
            {
                return _draftId;
            }
            set
            {
                // Static object.Equals treats two nulls as equal and two equal Guids as equal, so
                // assigning null to an unset DraftId raises nothing.
                if (Equals(value, _draftId))
                    return;
                _draftId = value;
                OnPropertyChanged();
            }
        }
        public Guid? ArenaId
        {
            get
            {
                return _arenaId;
            }
            set
            {
                if (value == _arenaId)
                    return;
                _arenaId = value;
                OnPropertyChanged();
            }
        }
        public string ArenaDuration
        {
            get
            {
                return _arenaDuration;
            }
            set
            {
                if (value == _arenaDuration)
                    return;
                _arenaDuration = value;
                OnPropertyChanged();
            }
        }
        public int Cc
        {
            get
            {
                return _cc;
            }
            set
            {
                if (value == _cc)
                    return;
                _cc = value;
                OnPropertyChanged();
            }
        }
        public string Class
        {
            get
            {
                return _class;
            }
            set
            {
                if (value == _class)
                    return;
                _class = value;
                OnPropertyChanged();
                // ResolvedClass is computed from Class, so its change is raised here to let
                // bindings re-read it.
                OnPropertyChanged(nameof(ResolvedClass));
            }
        }
        public DateTimeOffset Created_At
        {
            get
            {
                return _created_At;
            }
            set
            {
                // DateTimeOffset.Equals compares instants, not offsets. For example, assigning
                // 12:00 +00:00 while 13:00 +01:00 is stored counts as unchanged, so the stored
                // offset is kept and no event is raised.
                if (value.Equals(_created_At))
                    return;
                _created_At = value;
                OnPropertyChanged();
            }
        }
        public string Created_AtOld
        {
            get
            {
                return _created_AtOld;
            }
            set
            {
                if (value == _created_AtOld)
                    return;
                _created_AtOld = value;
                OnPropertyChanged();
            }
        }
        public int DamageDealt
        {
            get
            {
                return _damageDealt;
            }
            set
            {
                if (value == _damageDealt)
                    return;
                _damageDealt = value;
                OnPropertyChanged();
            }
        }
        public int DamageTaken
        {
            get
            {
                return _damageTaken;
            }
            set
            {
                if (value == _damageTaken)
                    return;
                _damageTaken = value;
                OnPropertyChanged();
            }
        }
        public int Deathblows
        {
            get
            {
                return _deathblows;
            }
            set
            {
                if (value == _deathblows)
                    return;
                _deathblows = value;
                OnPropertyChanged();
            }
        }
        public int Healed
        {
            get
            {
                return _healed;
            }
            set
            {
                if (value == _healed)
                    return;
                _healed = value;
                OnPropertyChanged();
            }
        }
        public int MatchId
        {
            get
            {
                return _matchId;
            }
            set
            {
                if (value == _matchId)
                    return;
                _matchId = value;
                OnPropertyChanged();
            }
        }
        public string PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                if (value == _playerName)
                    return;
                _playerName = value;
                OnPropertyChanged();
            }
        }
        public string Rank
        {
            get
            {
                return _rank;
            }
            set
            {
                if (value == _rank)
                    return;
                _rank = value;
                OnPropertyChanged();
            }
        }
        public int SpellsCast
        {
            get
            {
                return _spellsCast;
            }
            set
            {
                if (value == _spellsCast)
                    return;
                _spellsCast = value;
                OnPropertyChanged();
            }
        }
        public string Team
        {
            get
            {
                return _team;
            }
            set
            {
                if (value == _team)
                    return;
                _team = value;
                OnPropertyChanged();
                // IsRedTeam reads Team, so it is announced whenever Team actually changes.
                OnPropertyChanged(nameof(IsRedTeam));
            }
        }
        public bool Victory
        {
            get
            {
                return _victory;
            }
            set
            {
                if (value == _victory)
                    return;
                _victory = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Plain auto-property. Unlike the other data properties, it raises no PropertyChanged, so
        /// bindings are not told when it changes.
        /// </summary>
        public Guid UserId { get; set; }
        public int? AbilitiesUsed
        {
            get
            {
                return _abilitiesUsed;
            }
            set
            {
                // null and 0 are distinct values here, so changing from null to 0 raises a change.
                if (value == _abilitiesUsed)
                    return;
                _abilitiesUsed = value;
                OnPropertyChanged();
            }
        }
        public int? StatDecreases
        {
            get
            {
                return _statDecreases;
            }
            set
            {
                if (value == _statDecreases)
                    return;
                _statDecreases = value;
                OnPropertyChanged();
            }
        }
        public string TwitchVideoId
        {
            get
            {
                return _twitchVideoId;
            }
            set
            {
                if (value == _twitchVideoId)
                    return;
                _twitchVideoId = value;
                OnPropertyChanged();
            }
        }
        public int AverageRating 
        { 
            get 
            { 
                return _averageRating; 
            } 
            set 
            {
                // SetField returns false for an unchanged rating, so the five IsAbove
                // notifications are raised only when the rating really moves.
                if (SetField(ref _averageRating, value))
                {
                    OnPropertyChanged(nameof(IsAboveZero));
                    OnPropertyChanged(nameof(IsAboveOne));
                    OnPropertyChanged(nameof(IsAboveTwo));
                    OnPropertyChanged(nameof(IsAboveThree));
                    OnPropertyChanged(nameof(IsAboveFour));
                }
            }
        }
        public int CommentCount 
        { 
            get 
            { 
                return _commentCount; 
            } 
            set 
            { 
                // Nothing is derived from CommentCount, so only its own change is raised.
                SetField(ref _commentCount, value); 
            } 
        }
        /// <summary>
        /// Threshold flags for a rating display. With AverageRating 3, IsAboveZero, IsAboveOne and
        /// IsAboveTwo are true, while IsAboveThree and IsAboveFour are false. A rating of 0 or
        /// below clears all five, and 5 or more sets all five.
        /// </summary>
        public bool IsAboveZero => AverageRating > 0;
        public bool IsAboveOne => AverageRating > 1;
        public bool IsAboveTwo => AverageRating > 2;
        public bool IsAboveThree => AverageRating > 3;
        public bool IsAboveFour => AverageRating > 4;
        private Guid? _draftId = null;
        private Guid? _arenaId = null;
        private string _arenaDuration;
        private int _cc = 0;
        private string _class;
        /// <summary>
        /// Starts at DateTimeOffset.MinValue, so the first assignment of any other instant raises a
        /// change.
        /// </summary>
        private DateTimeOffset _created_At = DateTimeOffset.MinValue;
        private string _created_AtOld;
        private int _damageDealt = 0;
        private int _damageTaken = 0;
        private int _deathblows = 0;
        private int _healed = 0;
        private int _matchId = 0;
        private string _playerName;
        private string _rank;
        private int _spellsCast = 0;
        private string _team;
        private bool _victory = false;
        private int? _abilitiesUsed = null;
        private int? _statDecreases = null;
        private string _twitchVideoId;
        /// <summary>
        /// Starting at 0 means all five IsAbove flags begin false.
        /// </summary>
        private int _averageRating = 0;
        private int _commentCount = 0;
        #endregion IApiLegacyScoreboard Implementation
    }
}

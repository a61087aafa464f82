/*
 * One player's scoreboard row for a match, covering damage dealt and taken, healed, Cc,
 * deathblows, spells cast, class, team, rank and victory. It is linked by match, draft, arena and
 * user ids, and carries comment count and average rating.
 */
#region

using System;
using Newtonsoft.Json;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

public class LegacyScoardboard : IApiLegacyScoreboard, ILegacyScoreboard
{
        public Guid? DraftId { get; set; }
        public Guid? ArenaId { get; set; }
        public string ArenaDuration { get; set; }
        public int Cc {
            get; set;
        }
        public string Class {
            get; set;
        }
        public DateTimeOffset Created_At {
            get; set;
        }
        /// <summary>
        /// JsonIgnore keeps this string out of Json.NET serialization and deserialization, so only
        /// the DateTimeOffset Created_At travels in JSON.
        /// </summary>
        [JsonIgnore]
        public string Created_AtOld {
            get; set;
        }
        public int DamageDealt {
            get; set;
        }
        public int DamageTaken {
            get; set;
        }
        public int Deathblows {
            get; set;
        }
        public int Healed {
            get; set;
        }
        public int MatchId {
            get; set;
        }
        public string PlayerName {
            get; set;
        }
        public string Rank {
            get; set;
        }
        public int SpellsCast {
            get; set;
        }
        public string Team {
            get; set;
        }
        public bool Victory {
            get; set;
        }

        public Guid UserId { get; set; }

        /// <summary>
        /// These two counters are nullable, so a row can carry no value for them, unlike the plain
        /// int counters.
        /// </summary>
        public int? AbilitiesUsed { get; set; }
        public int? StatDecreases { get; set; }
        public string TwitchVideoId { get; set; }
        public int AverageRating { get; set; }
        public int CommentCount { get; set; }
}

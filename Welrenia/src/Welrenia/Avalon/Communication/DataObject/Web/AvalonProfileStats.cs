/*
 * Profile win and loss totals plus the first match time, which stays null when unset.
 */
#region

using System;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

public class AvalonProfileStats : IArenaProfileStats
{
        public DateTimeOffset? FirstMatch {
			get; set;
		}

        public int TotalLosses {
			get; set;
		}

        public int TotalWins {
			get; set;
		}
}

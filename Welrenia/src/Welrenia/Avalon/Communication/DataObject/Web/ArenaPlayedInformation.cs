/*
 * Aggregate arena figures (ban and pick rates, win and loss totals) plus per-class entries.
 * ArenaClasses starts as an empty list, so a fresh instance can be enumerated without a null
 * check.
 */
#region

using System.Collections.Generic;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

public class ArenaPlayedInformation
{
        public double BanRate { get; set; }
        public string FirstMatchDate { get; set; }
        public int TotalGames { get; set; }
        public int TotalLosses { get; set; }
        public double TotalPickRate { get; set; }
        public int TotalWins { get; set; }

        public List<ArenaClassInformation> ArenaClasses { get; set; } = new List<ArenaClassInformation>();
}

/*
 * Arena record for one class id: wins, losses, total games and last played time. TotalGames is
 * stored on its own and is not computed.
 */
#region

using System;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

public class ArenaClassInformation : ILegacyClassInformationItemModel
{
        public DateTimeOffset LastPlayed {
            get; set;
        }
        public int Losses {
            get; set;
        }
        public int Wins {
            get; set;
        }
        public int ClassId { get; set; }
        public int TotalGames { get; set; }
}

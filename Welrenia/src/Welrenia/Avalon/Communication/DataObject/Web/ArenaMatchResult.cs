/*
 * Result of one arena match: arena and match ids, game title, and whether red won.
 */
#region

using System;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

public class ArenaMatchResult
{
	public Guid ArenaId { get; set; }
	public string GameTitle { get; set; }
	public int MatchId { get; set; }
	public bool RedWinner { get; set; }
}

/*
 * Request for GET /arena/GetArenaCompleted and its reply, declared together without DataContract
 * or DataMember attributes. The reply bundles scoreboards, rating data, a red-winner flag and the
 * played match results.
 */
using System.Collections.Generic;


using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.Web;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;



namespace RalvoZa.Controllers.Group
{
	[ApiRoute("/arena/GetArenaCompleted", ERouteVerb.GET)]
	public class GetArenaCompleted : IReturn<GetArenaCompletedResponse>
	{
	}

	public class GetArenaCompletedResponse : IResponse
	{
		public LegacyScoardboard[] Scoreboards { get; set; }
		/// <summary>
		/// Nullable, so it can be true, false or unset.
		/// </summary>
		public bool? IsDraftComplete { get; set; }
		public int RatingChange { get; set; }
		public bool IsRated { get; set; }
		public bool RedWinner { get; set; }
		public bool Success { get; set; }

		/// <summary>
		/// Marked so that entries in the list may be null.
		/// </summary>
		[ItemCanBeNull]
		public List<ArenaMatchResult> MatchesPlayed { get; set; }
	}
}

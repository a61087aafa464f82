/*
 * Request for the scoreboards of one draft id, sent as a GET. The Guid DraftId can never be null,
 * so it always appears in the query string.
 */
using Welrenia.Avalon.Communication.DataObject.Interfaces;
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

#region Classes

[DataContract]
[ApiRoute("/avalonweb/GetScoreboardByDraftId", ERouteVerb.GET)]
	public class GetScoreboardByDraftId : IReturn<GetScoreboardByDraftIdResponse>
	{
		#region Properties

		#region Interface Properties

		[DataMember]
		public Guid DraftId { get; set; }

		#endregion

		#endregion
	}

	#endregion

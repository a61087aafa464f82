/*
 * Request for comments filtered by match id, user id or both. A filter left null is omitted from
 * the GET query string.
 */
#region

using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/ListComments", ERouteVerb.GET )]
public class ListComments : IReturn<ListCommentsResponse>
{
	#region Properties

	[DataMember]
	public int? MatchId { get; set; }

	[DataMember]
	public Guid? UserId { get; set; }

	#endregion
}

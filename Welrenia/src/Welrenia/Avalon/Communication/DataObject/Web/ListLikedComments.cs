/*
 * Request for the comments a user liked. When UserId is null it is left out of the query string,
 * so the GET then carries no parameters.
 */
#region

using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using DOL.Controllers;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/ListLikedComments", ERouteVerb.GET )]
public class ListLikedComments : IReturn<ListLikedCommentsResponse>
{
	#region Properties

	#region Interface Properties

	[DataMember]
	public Guid? UserId { get; set; }

	#endregion

	#endregion
}

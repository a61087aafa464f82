/*
 * Request to like a comment. It is sent as a GET to its route, with CommentId in the query string,
 * and is answered by AddCommentLikeResponse.
 */
#region

using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/AddCommentLike", ERouteVerb.GET )]
public class AddCommentLike : IReturn<AddCommentLikeResponse>
{
	[DataMember]
	public Guid CommentId { get; set; }
}

/*
 * Request to delete a comment by id, sent as a GET. CommentId is a non-nullable Guid, so it is
 * always put in the query string, even when never assigned.
 */
#region

using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/DeleteComment", ERouteVerb.GET )]
public class DeleteComment : IReturn<DeleteCommentResponse>
{
	#region Properties

	#region Interface Properties

	[DataMember]
	public Guid CommentId { get; set; }

#endregion

#endregion
}

/*
 * Request to remove a like from a comment by id, sent as a GET. The always-present Guid CommentId
 * goes into the query string.
 */
#region

using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute("/avalonweb/RemoveCommentLike", ERouteVerb.GET)]
	public class RemoveCommentLike : Interfaces.IReturn<RemoveCommentLikeResponse>
	{
		#region Properties

		#region Interface Properties

		[DataMember]
		public Guid CommentId { get; set; }

		#endregion

		#endregion
	}

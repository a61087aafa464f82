/*
 * Reply to AddCommentLike, whose only serialized member is Success, exposed through IHasSuccess.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class AddCommentLikeResponse : IResponse, IHasSuccess
{
	[DataMember]
	public bool Success { get; set; }
}

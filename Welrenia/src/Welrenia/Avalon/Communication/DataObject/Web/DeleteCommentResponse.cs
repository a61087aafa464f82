/*
 * Reply to DeleteComment. Its only member is Success, serialized as a data member and exposed
 * through IHasSuccess.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class DeleteCommentResponse : IResponse, IHasSuccess
{
	#region Properties

	#region Interface Properties

	[DataMember]
	public bool Success { get; set; }

	#endregion

	#endregion
}

/*
 * Data-contract response whose only content is a serialized Success flag.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace RalvoZa.Controllers.Group.Group;

[DataContract]
public class RemoveFromGroupResponse : IResponse
{
	[DataMember]
	public bool Success { get; set; }
}

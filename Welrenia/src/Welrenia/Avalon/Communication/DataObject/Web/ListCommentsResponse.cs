/*
 * Reply with the listed comments and a Success flag. Comments has no initializer, so readers get
 * null when the sender left it unset.
 */
#region

using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using DOL.Controllers;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class ListCommentsResponse : IResponse, IHasSuccess
{
	#region Properties

	#region Interface Properties

	[DataMember]
	public List<AvalonComment> Comments { get; set; }

	#endregion

	#region Interface Properties

	[DataMember]
	public bool Success { get; set; }

	#endregion

	#endregion
}

/*
 * Reply to ListLikedComments with the liked comments and Success. Comments has no initializer and
 * is null until assigned.
 */
#region

using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using DOL.Controllers;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class ListLikedCommentsResponse : IResponse, IHasSuccess
{
	#region Properties
	[DataMember]
	public bool Success { get; set; }

	[DataMember]
	public List<AvalonComment> Comments { get; set; }

	#endregion
}

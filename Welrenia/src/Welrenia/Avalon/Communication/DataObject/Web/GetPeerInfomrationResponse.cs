/*
 * Reply to GetPeerInfomration listing win and loss counts per player, plus Success. PeerData has
 * no initializer, so it stays null unless the sender fills it.
 */
#region

using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetPeerInfomrationResponse : IResponse, IHasSuccess
{
	#region Properties

	#region Interface Properties

	[DataMember]
	public List<PeerData> PeerData { get; set; }
	[DataMember]
	public bool                      Success  { get; set; }

	#endregion

	#endregion
}

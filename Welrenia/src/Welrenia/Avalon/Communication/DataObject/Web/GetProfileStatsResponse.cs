/*
 * Reply to GetProfileStats with wins, losses and first match time in ProfileStats, plus a Success
 * flag.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetProfileStatsResponse : IResponse, IHasSuccess
{
	[DataMember]
	public AvalonProfileStats ProfileStats { get; set; }

	[DataMember]
	public bool Success { get; set; }
}

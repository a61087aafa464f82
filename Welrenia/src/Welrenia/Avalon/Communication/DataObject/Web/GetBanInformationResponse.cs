/*
 * Reply with arena play figures, scoreboards and Success. Scoardboards starts as an empty list,
 * while ArenaPlayedInformation stays null until assigned.
 */
#region

using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetBanInformationResponse : IResponse, IHasSuccess
{
	[DataMember]
	public ArenaPlayedInformation ArenaPlayedInformation { get; set; }
	[DataMember]
	public bool                   Success                { get; set; }
	[DataMember]
	public List<LegacyScoardboard> Scoardboards {
		get; set;
	} = new List<LegacyScoardboard>();
}

/*
 * Reply with the scoreboards for one draft plus Success. Unlike GetBanInformationResponse,
 * Scoardboards has no initializer and is null until assigned.
 */
#region

using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Newtonsoft.Json;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetScoreboardByDraftIdResponse : IResponse, IHasSuccess
{
	#region Properties
	[DataMember]
	public List<LegacyScoardboard> Scoardboards { get; set; }
	#endregion

	[DataMember]
	public bool Success { get; set; }
}

/*
 * Request for GET /arena/CancelFindMatch with no members, answered by CancelFindMatchResponse.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
	[DataContract]
    [ApiRoute("/arena/CancelFindMatch", ERouteVerb.GET)]
	public class CancelFindMatch : IReturn<CancelFindMatchResponse>
	{
	}
}

/*
 * Request for GET /arena/AcceptArenaReady with no members; the reply only reports success.
 */
using System.Runtime.Serialization;


using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.Web;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace RalvoZa.Controllers.Group
{
	[DataContract]
    [ApiRoute("/arena/AcceptArenaReady", ERouteVerb.GET)]
	public class AcceptArenaReady : IReturn<AcceptArenaReadyResponse>
	{
	}
}

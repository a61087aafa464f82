/*
 * Request for GET /game/GetGameStatus with no members, paired through IReturn with the equally
 * empty GetGameStatusResponse.
 */
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/game/GetGameStatus", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class GetGameStatus : IReturn<GetGameStatusResponse>
    {
    }
}

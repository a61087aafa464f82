/*
 * Request for GET /game/ClientQuitGame with no members, so the route itself is the whole message,
 * paired with ClientQuitGameResponse.
 */
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/game/ClientQuitGame", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class ClientQuitGame : IReturn<ClientQuitGameResponse>
    {
    }
}

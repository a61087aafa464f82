/*
 * Request for GET /lobby/StartLobby with no members; the reply carries a draft Guid.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    [ApiRoute("/lobby/StartLobby", ERouteVerb.GET)]
    public class StartLobby : IReturn<StartLobbyResponse>
    {
    }
}

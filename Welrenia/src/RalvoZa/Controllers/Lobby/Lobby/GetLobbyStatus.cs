/*
 * Request for GET /lobby/GetLobbyStatus with no members, paired with the empty
 * GetLobbyStatusResponse.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    [ApiRoute("/lobby/GetLobbyStatus", ERouteVerb.GET)]
    public class GetLobbyStatus : IReturn<GetLobbyStatusResponse>
    {
    }
}

/*
 * GET request that declines a lobby identified by its id, typed to expect a DeclineLobbyResponse
 * reply.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;
using System;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
[ApiRoute("/lobby/DeclineLobby", ERouteVerb.GET)]
public class DeclineLobby : IReturn<DeclineLobbyResponse>
{
    [DataMember]
    public Guid LobbyId { get; set; }
}

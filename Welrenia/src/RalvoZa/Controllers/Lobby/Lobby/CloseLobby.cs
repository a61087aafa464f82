/*
 * Contracts for closing a lobby: a GET request naming the lobby by id, and a reply carrying a
 * lobby id and a success flag.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;
using System;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
[ApiRoute("/lobby/CloseLobby", ERouteVerb.GET)]
public class CloseLobby : IReturn<CloseLobbyResponse>
{
    [DataMember]
    public Guid LobbyId { get; set; }
}

[DataContract]
public class CloseLobbyResponse : IResponse
{
    [DataMember]
    public bool Success { get; set; }
    [DataMember]
    public Guid LobbyId { get; set; }
}

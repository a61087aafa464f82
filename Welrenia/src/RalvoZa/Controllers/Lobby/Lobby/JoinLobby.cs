/*
 * Contracts for joining a lobby: the GET request sends the lobby id and a password string, and the
 * reply carries a success flag and the lobby.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
[ApiRoute("/lobby/JoinLobby", ERouteVerb.GET)]
public class JoinLobby : IReturn<JoinLobbyResponse>
{
    [DataMember]
    public Guid LobbyId { get; set; }
    [DataMember]
    public string Password { get; set; }
}

[DataContract]
public class JoinLobbyResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
    [DataMember]
    public Lobby Lobby { get; set; }
}

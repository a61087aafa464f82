/*
 * Contracts for moving a user onto a lobby team: the GET request names the user id and an integer
 * team id, and the reply reports only success.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;
using System;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
[ApiRoute("/lobby/JoinLobbyTeam", ERouteVerb.GET)]
public class JoinLobbyTeam : IReturn<JoinLobbyTeamResponse>
{
    [DataMember]
    public Guid UserId { get; set; }
    [DataMember]
    public int TeamId { get; set; }
}

[DataContract]
public class JoinLobbyTeamResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

/*
 * Contracts for promoting a user to lobby leader: the GET request names the user by id, and the
 * reply holds just a success flag.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;
using System;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
[ApiRoute("/lobby/PromoteLobbyLeader", ERouteVerb.GET)]
public class PromoteLobbyLeader : IReturn<PromoteLobbyLeaderResponse>
{
    [DataMember]
    public Guid UserId { get; set; }
}

[DataContract]
public class PromoteLobbyLeaderResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

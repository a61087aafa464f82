/*
 * Contracts for marking lobby readiness: the GET request has no data members at all, and the reply
 * holds a success flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
[ApiRoute("/lobby/SetLobbyReady", ERouteVerb.GET)]
public class SetLobbyReady : IReturn<SetLobbyReadyResponse>
{
}

[DataContract]
public class SetLobbyReadyResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

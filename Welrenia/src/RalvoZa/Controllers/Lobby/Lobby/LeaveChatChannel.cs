/*
 * Contracts for leaving a chat channel: the GET request names the channel by id, and the reply
 * holds just a success flag.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;
using System;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
[ApiRoute("/chat/LeaveChatChannel", ERouteVerb.GET)]
public class LeaveChatChannel : IReturn<LeaveChatChannelResponse>
{
    [DataMember]
    public Guid ChannelId { get; set; }
}

[DataContract]
public class LeaveChatChannelResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

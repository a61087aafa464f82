/*
 * Contracts for sending a chat radio command: the GET request carries the command as free text,
 * and the reply holds a success flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
[ApiRoute("/chat/SendChatRadio", ERouteVerb.GET)]
public class SendChatRadio : IReturn<SendChatRadioResponse>
{
    [DataMember]
    public string RadioCommand { get; set; }
}

[DataContract]
public class SendChatRadioResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

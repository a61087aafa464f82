/*
 * Reply to a create-lobby request with a success flag, the lobby and an error text, all serialized
 * as data members.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
public class CreateLobbyResponse : IResponse, IHasSuccess
{
    [DataMember]
    public string Error { get; set; }
    [DataMember]
    public Lobby Lobby { get; set; }
    [DataMember]
    public bool Success { get; set; }
}

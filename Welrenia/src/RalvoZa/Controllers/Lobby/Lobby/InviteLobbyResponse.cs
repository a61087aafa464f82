/*
 * Reply to InviteLobby with one Success flag, not exposed through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    public class InviteLobbyResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

/*
 * Reply to RemoveFromLobby with one flag, not exposed through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    public class RemoveFromLobbyResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

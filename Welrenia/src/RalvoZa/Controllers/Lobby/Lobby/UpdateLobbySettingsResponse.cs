/*
 * Reply holding a success flag and a lobby Guid, which stays Guid.Empty unless assigned; the flag
 * is also readable through IHasSuccess.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    public class UpdateLobbySettingsResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public Guid LobbyId { get; set; }
    }
}

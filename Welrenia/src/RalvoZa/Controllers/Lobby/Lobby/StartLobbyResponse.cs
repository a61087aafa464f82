/*
 * Reply to StartLobby with a success flag, a draft Guid and an error text, not exposed through
 * IHasSuccess.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    public class StartLobbyResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }

        /// <summary>
        /// Guid.Empty unless assigned.
        /// </summary>
        [DataMember]
        public Guid DraftId { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
    }
}

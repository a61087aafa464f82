/*
 * Request for GET /lobby/RemoveFromLobby naming one user by Guid.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    [ApiRoute("/lobby/RemoveFromLobby", ERouteVerb.GET)]
    public class RemoveFromLobby : IReturn<RemoveFromLobbyResponse>
    {
        /// <summary>
        /// Guid.Empty when not set.
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }
    }
}

/*
 * Request for GET /lobby/RemoveFromLobbyTeam naming one user by Guid.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    [ApiRoute("/lobby/RemoveFromLobbyTeam", ERouteVerb.GET)]
    public class RemoveFromLobbyTeam : IReturn<RemoveFromLobbyTeamResponse>
    {
        /// <summary>
        /// Guid.Empty when not set.
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }
    }
}

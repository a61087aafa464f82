/*
 * Request for GET /lobby/RemoveLobbyInvite naming one user by Guid.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    [ApiRoute("/lobby/RemoveLobbyInvite", ERouteVerb.GET)]
    public class RemoveLobbyInvite : IReturn<RemoveLobbyInviteResponse>
    {
        /// <summary>
        /// Guid.Empty when not set.
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }
    }
}

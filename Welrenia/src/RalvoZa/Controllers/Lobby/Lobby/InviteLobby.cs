/*
 * Request for GET /lobby/InviteLobby naming the invited user by Guid, plus a ForceInvite flag that
 * is false unless set.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    [ApiRoute("/lobby/InviteLobby", ERouteVerb.GET)]
    public class InviteLobby : IReturn<InviteLobbyResponse>
    {
        [DataMember]
        public bool ForceInvite { get; set; }

        /// <summary>
        /// Guid.Empty when not set.
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }
    }
}

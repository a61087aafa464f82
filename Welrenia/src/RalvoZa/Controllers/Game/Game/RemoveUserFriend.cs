/*
 * Request for GET /user/RemoveUserFriend naming one user by Guid, the counterpart of
 * AddUserFriend.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/user/RemoveUserFriend", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class RemoveUserFriend : IReturn<RemoveUserFriendResponse>
    {
        /// <summary>
        /// Guid.Empty when not set.
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }
    }
}

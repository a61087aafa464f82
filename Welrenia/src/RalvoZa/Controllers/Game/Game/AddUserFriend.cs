/*
 * Request for GET /user/AddUserFriend that names one user by Guid and expects an
 * AddUserFriendResponse back.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/user/AddUserFriend", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class AddUserFriend : IReturn<AddUserFriendResponse>
    {
        /// <summary>
        /// Guid of the other user; as a value type it stays Guid.Empty when the caller leaves it
        /// unset.
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }
    }
}

/*
 * Request for GET /user/UpdateUserNickname carrying a display name, a profile image string and the
 * target user's Guid.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/user/UpdateUserNickname", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class UpdateUserNickname : IReturn<UpdateUserNicknameResponse>
    {
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Plain string; the code puts no format on it.
        /// </summary>
        [DataMember]
        public string ProfileImage { get; set; }

        /// <summary>
        /// Guid.Empty when not set.
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }
    }
}

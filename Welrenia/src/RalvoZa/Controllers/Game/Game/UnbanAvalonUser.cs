/*
 * Request for GET /user/UnbanAvalonUser naming one user by Guid, the counterpart of BanAvalonUser.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/user/UnbanAvalonUser", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class UnbanAvalonUser : IReturn<UnbanAvalonUserResponse>
    {
        /// <summary>
        /// Guid.Empty when not set.
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }
    }
}

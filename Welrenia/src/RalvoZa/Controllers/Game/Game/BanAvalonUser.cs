/*
 * Request for GET /user/BanAvalonUser naming the user to ban; UnbanAvalonUser takes the same
 * single Guid.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/user/BanAvalonUser", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class BanAvalonUser : IReturn<BanAvalonUserResponse>
    {
        /// <summary>
        /// Only serialized member; it is Guid.Empty if unset.
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }

    }
}

/*
 * Looks up captain statistics for a user id over GET on /arena/GetCaptainStats; the response holds
 * a success flag and an AvalonCaptain.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using DOL.Controllers;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/arena/GetCaptainStats", ERouteVerb.GET)]
    public class GetCaptainStats : IReturn<GetCaptainStatsResponse>
    {
        [DataMember]
        public Guid UserId { get; set; }
    }

    [DataContract]
    public class GetCaptainStatsResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
        
        /// <summary>
        /// AvalonCaptain is not qualified here, so it resolves through this file's using
        /// directives, which add DOL.Controllers to the usual set.
        /// </summary>
        [DataMember]
        public AvalonCaptain Captain { get; set; }
    }
}

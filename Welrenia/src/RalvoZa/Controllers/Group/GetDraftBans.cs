/*
 * Fetches the bans of one draft by draft id; the response lists AvalonDraftBan entries, each
 * holding only an int class value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/arena/GetDraftBans", ERouteVerb.GET)]
    public class GetDraftBans : IReturn<GetDraftBansResponse>
    {
        [DataMember]
        public Guid DraftId { get; set; }
    }

    [DataContract]
    public class GetDraftBansResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public List<AvalonDraftBan> Bans { get; set; }
    }
    
    /// <summary>
    /// Carries no DataContract or DataMember attributes, unlike the response whose Bans list holds
    /// it.
    /// </summary>
    public class AvalonDraftBan
    {
        public int Class {get; set;}
    }
}

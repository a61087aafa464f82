/*
 * Holds two arena calls: an empty request that declines arena readiness, and a match search keyed
 * by arena id and arena settings. Both responses implement IHasSuccess. The search response also
 * carries error text, a draft flag and a settings value.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/arena/DeclineArenaReady", ERouteVerb.GET)]
    public class DeclineArenaReady : IReturn<DeclineArenaReadyResponse>
    {
    }

    [DataContract]
    public class DeclineArenaReadyResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
    
    /// <summary>
    /// Shares the file with the decline call but has its own route and its own response type.
    /// </summary>
    [DataContract]
    [ApiRoute("/arena/FindArenaMatch", ERouteVerb.GET)]
    public class FindArenaMatch : IReturn<FindArenaMatchResponse>
    {
        [DataMember]
        public Guid ArenaId { get; set; }
        
        [DataMember]
        public EArenaSettings ArenaSettings { get; set; }
    }
    
    [DataContract]
    public class FindArenaMatchResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
        
        [DataMember]
        public bool IsDraft { get; set; }
        
        [DataMember]
        public EArenaSettings ArenaSettings { get; set; }
    }
}

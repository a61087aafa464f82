/*
 * Declares the observe-subscription call for one arena id under /observe; the response has a
 * Success property but does not implement IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/observe/SubscribeObserveArena", ERouteVerb.GET)]
    public class SubscribeObserveArena : IReturn<SubscribeObserveArenaResponse>
    {
        [DataMember]
        public Guid ArenaId { get; set; }
    }

    [DataContract]
    public class SubscribeObserveArenaResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

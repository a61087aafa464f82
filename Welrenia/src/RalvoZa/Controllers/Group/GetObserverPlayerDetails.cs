/*
 * Requests observer-side player details for one arena id and returns an ObserverArenaStatusChange
 * named Statuses, plus a success flag.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/observe/GetObserverPlayerDetails", ERouteVerb.GET)]
    public class GetObserverPlayerDetails : IReturn<GetObserverPlayerDetailsResponse>
    {
        [DataMember]
        public Guid ArenaId { get; set; }
    }

    /// <summary>
    /// Has a Success property but does not implement IHasSuccess, so it is not typed as a
    /// success-reporting response.
    /// </summary>
    [DataContract]
    public class GetObserverPlayerDetailsResponse : IResponse
    {
        [DataMember]
        public ObserverArenaStatusChange Statuses { get; set; }
        
        [DataMember]
        public bool Success { get; set; }
    }
}

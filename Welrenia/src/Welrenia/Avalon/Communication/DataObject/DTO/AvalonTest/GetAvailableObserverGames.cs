/*
 * Request for the games that can be observed, filtered by one ArenaId. IReturn ties it to
 * GetAvailableObserverGamesResponse, which carries its own FilterId Guid.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest
{

    [DataContract]
    [ApiRoute("/observe/GetAvailableObserverGames", ERouteVerb.GET)]
    public class GetAvailableObserverGames : IReturn<GetAvailableObserverGamesResponse>
    {
        [DataMember]
        public Guid ArenaId { get; set; }
    }
}

/*
 * Requests character details for one arena, identified by Guid, and returns a character together
 * with a success flag.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/arena/GetArenaCharacterDetails", ERouteVerb.GET)]
    public class GetArenaCharacterDetails : IReturn<GetArenaCharacterDetailsResponse>
    {
        [DataMember]
        public Guid ArenaId { get; set; }
    }
    
    [DataContract]
    public class GetArenaCharacterDetailsResponse : IResponse, IHasSuccess
    {
        /// <summary>
        /// The type is written with its full namespace, which pins it to the AvalonCharacter
        /// declared in the Interfaces namespace.
        /// </summary>
        [DataMember]
        public Welrenia.Avalon.Communication.DataObject.Interfaces.AvalonCharacter Character { get; set; }
        
        [DataMember]
        public bool Success { get; set; }
    }
}

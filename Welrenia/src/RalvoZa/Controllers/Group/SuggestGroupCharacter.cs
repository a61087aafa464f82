/*
 * Sends a class id, a name and a user id over GET on /arena/SuggestGroupCharacter, and gets back a
 * success flag.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/arena/SuggestGroupCharacter", ERouteVerb.GET)]
    public class SuggestGroupCharacter : IReturn<SuggestedCharacterResponse>
    {
        [DataMember]
        public int ClassId { get; set; }
        
        [DataMember]
        public string Name { get; set; }
        
        [DataMember]
        public Guid UserId { get; set; }
    }

    /// <summary>
    /// This response is not named after its request; the IReturn generic argument on
    /// SuggestGroupCharacter is what ties the two together.
    /// </summary>
    [DataContract]
    public class SuggestedCharacterResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

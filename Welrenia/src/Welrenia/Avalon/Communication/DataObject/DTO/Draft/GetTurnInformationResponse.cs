/*
 * Reply to GetTurnInformation holding the DraftStatus and a success flag, without the
 * DraftInformation that GetDraftInformationResponse adds.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft
{
    [DataContract]
    public class GetTurnInformationResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public DraftStatus DraftStatus { get; set; }

        [DataMember]
        public bool Success { get; set; }
    }
}

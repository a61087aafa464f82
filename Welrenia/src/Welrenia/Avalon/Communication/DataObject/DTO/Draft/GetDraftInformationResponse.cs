/*
 * Reply to GetDraftInformation holding a DraftInformation and a DraftStatus.
 * GetTurnInformationResponse carries only the DraftStatus part.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft
{
    [DataContract]
    public class GetDraftInformationResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public DraftInformation DraftInformation { get; set; }
        [DataMember]
        public DraftStatus DraftStatus { get; set; }

        [DataMember]
        public bool Success { get; set; }
    }
}

/*
 * Request for a draft's details by Guid. The reply holds both DraftInformation and a DraftStatus.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/GetDraftInformation", ERouteVerb.GET)]
public class GetDraftInformation : IReturn<GetDraftInformationResponse>
{
  [DataMember]
  public Guid DraftId { get; set; }
}

/*
 * Request for a draft's turn state by Guid. The file also declares DraftStatusUpdates, a plain
 * class without DataContract that pairs a draft Guid with its DraftStatus.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/GetTurnInformation", ERouteVerb.GET)]
public class GetTurnInformation : IReturn<GetTurnInformationResponse>
{
  [DataMember]
  public Guid DraftId { get; set; }
}

public class DraftStatusUpdates
{
    public Guid DraftId { get; set; }

    public DraftStatus DraftStatus { get; set; }
}

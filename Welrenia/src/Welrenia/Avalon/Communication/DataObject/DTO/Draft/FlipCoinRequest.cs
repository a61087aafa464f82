/*
 * Request on the /draft/FlipCoinRequest route pairing a draft Guid with a DraftPick.
 * SubmitDraftTurn carries the same two fields over POST.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/FlipCoinRequest", ERouteVerb.GET)]
public class FlipCoinRequest : IReturn<FlipCoinRequestResponse>
{
  [DataMember]
  public Guid DraftId { get; set; }
  [DataMember]
  public DraftPick DraftPick { get; set; }
}

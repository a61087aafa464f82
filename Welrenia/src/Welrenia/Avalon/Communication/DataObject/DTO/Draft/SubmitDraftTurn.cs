/*
 * Request to submit one draft turn, sent over POST with the draft Guid and the chosen DraftPick.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/SubmitDraftTurn", ERouteVerb.POST)]
public class SubmitDraftTurn : IReturn<SubmitDraftTurnResponse>
{
  [DataMember]
  public Guid DraftId { get; set; }

  [DataMember]
  public DraftPick DraftPick { get; set; }
}

/*
 * Request asking for a random pick in a draft, naming the draft by Guid and the turn by an int.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/RandomDraftPick", ERouteVerb.GET)]
public class RandomDraftPick : IReturn<RandomDraftPickResponse>
{
  [DataMember]
  public Guid DraftId { get; set; }
  [DataMember]
  public int Turn { get; set; }
}

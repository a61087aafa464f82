/*
 * Request to restart a draft named by Guid, answered by RestartDraftResponse with a success flag.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/RestartDraft", ERouteVerb.GET)]
public class RestartDraft : IReturn<RestartDraftResponse>
{
  [DataMember]
  public Guid DraftId { get; set; }
}

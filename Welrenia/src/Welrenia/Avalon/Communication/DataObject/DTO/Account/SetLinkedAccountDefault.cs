/*
 * Request to set the default linked account by AccountName. Unlike SetGuildDefault, it carries no
 * UserId.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;
[DataContract]
[ApiRoute("/gameaccount/SetLinkedAccountDefault", ERouteVerb.GET)]
public class SetLinkedAccountDefault : IReturn<SetLinkedAccountDefaultResponse>
{
  [DataMember]
  public string? AccountName { get; set; }
}

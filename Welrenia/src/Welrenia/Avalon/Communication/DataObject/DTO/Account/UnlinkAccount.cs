/*
 * Request to unlink a game account named by AccountName, sent on the /gameaccount/UnlinkAccount
 * GET route.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;

[DataContract]
[ApiRoute("/gameaccount/UnlinkAccount", ERouteVerb.GET)]
public class UnlinkAccount : IReturn<UnlinkAccountResponse>
{
  [DataMember]
  public String? AccountName { get; set; }
}

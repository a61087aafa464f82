/*
 * Request carrying both an AccountName and a LegacyUserId to identify a legacy user. Its reply
 * wraps an AvalonApiUser with a success flag.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;

[DataContract]
[ApiRoute("/avalon/GetLegacyUser", ERouteVerb.GET)]
public class GetLegacyUser : IReturn<GetLegacyUserResponse>
{
  [DataMember]
  public string AccountName { get; set; }

  [DataMember]
  public Guid LegacyUserId { get; set; }
}

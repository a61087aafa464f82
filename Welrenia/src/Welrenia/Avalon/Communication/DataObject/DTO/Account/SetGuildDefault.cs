/*
 * Request to set a user's default guild. GuildId is sent as a string, while the user is keyed by a
 * Guid.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;

[DataContract]
[ApiRoute("/gameaccount/SetGuildDefault", ERouteVerb.GET)]
public class SetGuildDefault : IReturn<SetGuildDefaultResponse>
{
  [DataMember]
  public string? GuildId { get; set; }

  [DataMember]
  public Guid UserId { get; set; }
}

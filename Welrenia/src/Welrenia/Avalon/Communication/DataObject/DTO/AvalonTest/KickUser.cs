/*
 * Request on the /avalon/KickUser GET route naming the user to kick by Guid. KickUserResponse
 * reports success.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;

[DataContract]
[ApiRoute("/avalon/KickUser", ERouteVerb.GET)]
public class KickUser : IReturn<KickUserResponse>
{
  [DataMember]
  public Guid UserId { get; set; }
}

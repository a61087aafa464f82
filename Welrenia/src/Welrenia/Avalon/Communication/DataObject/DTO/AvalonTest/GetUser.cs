/*
 * Request for one user by Guid. GetUserResponse returns an AvalonApiUser and a success flag.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;

[DataContract]
[ApiRoute("/avalon/GetUser", ERouteVerb.GET)]
public class GetUser : IReturn<GetUserResponse>
{
  [DataMember]
  public Guid UserId { get; set; }
}

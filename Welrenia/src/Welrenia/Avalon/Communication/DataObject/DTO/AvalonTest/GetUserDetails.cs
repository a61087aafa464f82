/*
 * Request for one user's connection details by Guid. It is answered by GetUserDetailsResponse
 * rather than a full AvalonApiUser record.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;

[DataContract]
[ApiRoute("/avalon/GetUserDetails", ERouteVerb.GET)]
public class GetUserDetails : IReturn<GetUserDetailsResponse>
{
  [DataMember]
  public Guid UserId { get; set; }
}

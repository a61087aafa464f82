/*
 * Request for the user list. Its only field is the IncludeStatus flag, and the reply is
 * GetUsersResponse.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;

[DataContract]
[ApiRoute("/avalon/GetUsers", ERouteVerb.GET)]
public class GetUsers : IReturn<GetUsersResponse>
{
  [DataMember]
  public bool IncludeStatus { get; set; }
}

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;
/// <summary>
/// Link an account with the authenticated user.
/// </summary>
[ApiRoute("/gameaccount/linkaccount", ERouteVerb.POST)]
[DataContract]
public class LinkAccount : IReturn<LinkAccountResponse>
{
  /// <summary>
  /// AccountName and Password are credentials for the game account being linked; this is a POST
  /// route, so they travel in the body and not in the URL.
  /// </summary>
  [DataMember]
  public string? AccountName { get; set; }

  [DataMember]
  public string? Password { get; set; }
}

/*
 * Request for the /avalon/GetHomeStatus GET route carrying one Test string; GetHomeStatusResponse
 * has a matching Test field.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;


namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;

[DataContract]
[ApiRoute("/avalon/GetHomeStatus", ERouteVerb.GET)]
public class GetHomeStatus : IReturn<GetHomeStatusResponse>
{
  [DataMember]
  public string Test { get; set; }
}

/*
 * Request with no data members on the /avalon/UpdateLastActive GET route, answered by
 * UpdateLastActiveResponse.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;

[DataContract]
[ApiRoute("/avalon/UpdateLastActive", ERouteVerb.GET)]
public class UpdateLastActive : IReturn<UpdateLastActiveResponse>
{
}

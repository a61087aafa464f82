/*
 * Request for GET /replay/LeaveSpectateMode; it has no fields, so the route alone carries the
 * request.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Replay;

[DataContract]
[ApiRoute("/replay/LeaveSpectateMode", ERouteVerb.GET)]
public class LeaveSpectateMode : IReturn<LeaveSpectateModeResponse>
{
}

/*
 * Request for the GET route /replay/JoinSpectateMode; it sends one user id and is typed to return
 * JoinSpectateModeResponse.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Replay;

[DataContract]
[ApiRoute("/replay/JoinSpectateMode", ERouteVerb.GET)]
public class JoinSpectateMode : IReturn<JoinSpectateModeResponse>
{
    [DataMember] public Guid UserId { get; set; }
}

/*
 * GET request that turns spectating mode on or off for the caller. It returns only a Success flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Replay;

[DataContract]
[ApiRoute("/replay/SetSpectatingMode", ERouteVerb.GET)]
public class SetSpectatingMode : IReturn<SetSpectatingModeResponse>
{
    [DataMember]
    public bool IsEnabled { get; set; }
}

[DataContract]
public class SetSpectatingModeResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

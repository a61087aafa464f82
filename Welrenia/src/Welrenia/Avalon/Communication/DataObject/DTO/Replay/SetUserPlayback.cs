/*
 * GET request that grants or removes one user's right to adjust replay playback.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Replay;

[DataContract]
[ApiRoute("/replay/SetUserPlayback", ERouteVerb.GET)]
public class SetUserPlayback : IReturn<SetUserPlaybackResponse>
{
    /// <summary>
    /// This value becomes the CanAdjustPlayback state of the viewer identified by TargetUserId.
    /// </summary>
    [DataMember]
    public bool CanAdjustPlayback { get; set; }
    [DataMember]
    public Guid TargetUserId { get; set; }
}

[DataContract]
public class SetUserPlaybackResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

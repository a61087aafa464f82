/*
 * GET request that sends one playback command to spectators of a replay. It carries the command,
 * the playing state, an optional time position and the match, given either by numeric id or by
 * URL.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Replay;
[DataContract]
[ApiRoute("/replay/SendSpectateCommand", ERouteVerb.GET)]
public class SendSpectateCommand : IReturn<SendSpectateCommandResponse>
{
    [DataMember]
    public EPlayerCommand Command { get; set; }
    [DataMember]
    public bool IsPlaying { get; set; }
    /// <summary>
    /// MatchId and MatchUrl are both nullable, so the match can be named in either form or left
    /// out.
    /// </summary>
    [DataMember]
    public int? MatchId { get; set; }
    [DataMember]
    public string? MatchUrl { get; set; }
    [DataMember]
    public Guid RequestUserId { get; set; }
    [DataMember]
    public Guid ResyncRequestUserId { get; set; }
    /// <summary>
    /// Time is nullable, so commands that need no position can leave it unset.
    /// </summary>
    [DataMember]
    public TimeSpan? Time { get; set; }
}

[DataContract]
public class SendSpectateCommandResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

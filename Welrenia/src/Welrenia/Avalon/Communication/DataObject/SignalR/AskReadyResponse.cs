/*
 * Event payload for a readiness prompt, giving the arena, the ally and opposing group ids, the
 * dialog header and message to show, and when the prompt expires.
 */
using System.Runtime.Serialization;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class AskReadyResponse : IEventResponse
{
    [DataMember] public Guid AllyGroupId { get; set; }
    [DataMember] public Guid ArenaId { get; set; }
    [DataMember] public string DialogHeader { get; set; }
    [DataMember] public string DialogMessage { get; set; }
    [DataMember] public DateTimeOffset Expires { get; set; }
    [DataMember] public Guid OpposingGroupId { get; set; }
}

/*
 * Event payload carrying the arena settings for a match being sought.
 */
using System.Runtime.Serialization;
using RalvoZa.Controllers.Group;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class FindingMatchResponse : IEventResponse
{
    [DataMember] public EArenaSettings ArenaSettings { get; set; }
}

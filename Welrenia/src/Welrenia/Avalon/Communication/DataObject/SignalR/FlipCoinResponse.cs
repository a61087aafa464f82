/*
 * Event payload for a coin flip, giving a ticker timespan and an integer ticker movement.
 */
using System.Runtime.Serialization;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class FlipCoinResponse : IEventResponse
{
    [DataMember] public TimeSpan TickerTimespan { get; set; }
    [DataMember] public int TickerMovement { get; set; }
}

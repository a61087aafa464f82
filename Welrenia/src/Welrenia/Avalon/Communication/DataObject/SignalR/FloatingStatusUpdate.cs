/*
 * Event payload for a floating status message, giving its type, an integer value and a Crit flag.
 */
using System.Runtime.Serialization;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class FloatingStatusUpdate : IEventResponse
{
    [DataMember]
    public EFloatingMessageType MessageType { get; set; }
    
    [DataMember]
    public int Value { get; set; }
    
    [DataMember]
    public bool Crit { get; set; }
}

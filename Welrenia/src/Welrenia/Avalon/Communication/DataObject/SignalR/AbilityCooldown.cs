/*
 * Event payload giving an ability's remaining cooldown as a float.
 */
using System.Runtime.Serialization;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class AbilityCooldown : IEventResponse
{
    [DataMember]
    public float RemainingTime { get; set; }
}

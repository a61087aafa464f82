/*
 * Event payload for the macro recorder implementing IMacroAbility. It carries a recorder state,
 * the macro id, an optional macro ability id, and a spell, style or ability id with its name and
 * icon.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class MacroRecorderAbilityUpdate : IEventResponse, IMacroAbility
{
    [DataMember]
    public EMacroRecorderAbilityState State { get; set; }
    
    [DataMember]
    public Guid MacroId { get; set; }
    
    [DataMember]
    public Guid? MacroAbilityId { get; set; }
    
    [DataMember]
    public int SpellId { get; set; }
    
    [DataMember]
    public int StyleId { get; set; }
    
    [DataMember]
    public int AbilityId { get; set; }
    
    [DataMember]
    public string Name { get; set; }
    
    [DataMember]
    public ushort IconId { get; set; }
}

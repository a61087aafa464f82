/*
 * Contract for one macro step: an optional id, spell, style and ability ids, a name and an icon.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IMacroAbility
{
    public Guid? MacroAbilityId { get; set; }
    public int SpellId { get; set; }
    public int StyleId { get; set; }
    public int AbilityId { get; set; }
    public string Name { get; set; }
    public ushort IconId { get; set; }
}

using System;
using Welrenia.Avalon.Client.View.Arena;

namespace Welrenia.Avalon.Client.View.Character;

/// <summary>
/// One recorded ability of a macro sequence, mirroring the server's AvalonMacroAbility.
/// ResolvedAbility holds the icon found for it, or stays null.
/// </summary>
public class MacroAbilityItemModel
{
    public Guid? MacroAbilityId { get; set; }

    public string Name { get; set; }

    public ObserverAbilityItemModel ResolvedAbility { get; set; }

    public int SpellId { get; set; }

    public int StyleId { get; set; }
}

namespace Welrenia.Avalon.Client.View;

/// <summary>
/// The classes that can be picked and banned in the arena, numbered by the game's class ids (the
/// same numbers as Enum.ECharacterClass). Other stands for any class not listed.
/// </summary>
public enum EAvalonValidClassBans
{
    Other = 0,

    // Albion
    Armsman = 2,
    Cabalist = 13,
    Cleric = 6,
    Friar = 10,
    Heretic = 33,
    Mercenary = 11,
    Minstrel = 4,
    Paladin = 1,
    Reaver = 19,
    Sorcerer = 8,
    Theurgist = 5,
    Wizard = 7,

    // Midgard
    Berserker = 31,
    Bonedancer = 30,
    Healer = 26,
    Runemaster = 29,
    Savage = 32,
    Shaman = 28,
    Skald = 24,
    Spiritmaster = 27,
    Thane = 21,
    Valkyrie = 34,
    Warrior = 22,

    // Hibernia
    Animist = 55,
    Bainshee = 39,
    Bard = 48,
    Blademaster = 43,
    Champion = 45,
    Druid = 47,
    Eldritch = 40,
    Enchanter = 41,
    Hero = 44,
    Mentalist = 42,
    Vampiir = 58,
    Valewalker = 56,
    Warden = 46,
    MaulerHib = 62
}

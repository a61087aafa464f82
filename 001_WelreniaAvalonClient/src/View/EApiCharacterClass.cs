namespace Welrenia.Avalon.Client.View;

/// <summary>
/// Class ids as the statistics API sends them (ArenaClassInformation.ClassId), in the game's
/// numbering, which EAvalonValidClassBans shares. The Mauler has one id per realm.
/// </summary>
public enum EApiCharacterClass
{
    Unknown = 0,
    Paladin = 1,
    Armsman = 2,
    Minstrel = 4,
    Theurgist = 5,
    Cleric = 6,
    Wizard = 7,
    Sorcerer = 8,
    Friar = 10,
    Mercenary = 11,
    Cabalist = 13,
    Reaver = 19,
    Thane = 21,
    Warrior = 22,
    Skald = 24,
    Healer = 26,
    Spiritmaster = 27,
    Shaman = 28,
    Runemaster = 29,
    Bonedancer = 30,
    Berserker = 31,
    Savage = 32,
    Heretic = 33,
    Valkyrie = 34,
    Bainshee = 39,
    Eldritch = 40,
    Enchanter = 41,
    Mentalist = 42,
    Blademaster = 43,
    Hero = 44,
    Champion = 45,
    Warden = 46,
    Druid = 47,
    Bard = 48,
    Animist = 55,
    Valewalker = 56,
    Vampiir = 58,
    MaulerAlb = 60,
    MaulerMid = 61,
    Mauler = 62
}

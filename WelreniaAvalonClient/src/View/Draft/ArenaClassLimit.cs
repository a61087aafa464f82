namespace Welrenia.Avalon.Client.View.Draft;

/// <summary>
/// How many of a player's recent matches the class statistics cover. The value is the match count
/// sent as ResultLimit; Max sends no limit.
/// </summary>
public enum ArenaClassLimit
{
    Max = 0,
    Low = 25,
    Small = 100,
    Medium = 250
}

/*
 * Contracts for arena statistics rows: per-player overviews, per-class and per-player class
 * aggregates, legacy class summaries and legacy scoreboard rows, plus the search time-range enum.
 * The aggregates expose settable raw totals alongside read-only Avg and Pm values, game counts and
 * win rates, which implementers must supply.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.Web;


/// <summary>
/// Losses is get-only here, while Wins and Games are settable.
/// </summary>
public interface IPlayerOverviewItem
{
    public long Games { get; set; }
    public DateTimeOffset LastPlayed { get; set; }
    public long Losses { get; }
    public long MostRecentGame { get; set; }
    public string Name { get; set; }
    public TimeSpan TotalPlayed { get; set; }
    public long Wins { get; set; }
}

/// <summary>
/// Raw totals are settable, while the Avg, Pm, TotalGames and WinRate members are read-only;
/// AvgCcPm and WinRate are double and the rest are long.
/// </summary>
public interface IClassOverviewQueryItem
{
    public long AvgCc { get; }
    public double AvgCcPm { get; }
    public long AvgDmgDealt { get; }
    public long AvgDmgDealtPm { get; }
    public long AvgDmgTaken { get; }
    public long AvgDmgTakenPm { get; }
    public long AvgHealed { get; }
    public long AvgHealedPm { get; }
    public long AvgSpells { get; }
    public long AvgSpellsPm { get; }
    public long AvgStatDebuffs { get; }
    public long AvgStatDebuffsPm { get; }
    public long CC { get; set; }
    public string Class { get; set; }
    public long DmgDealt { get; set; }
    public long DmgTaken { get; set; }
    public long Healed { get; set; }
    public long Losses { get; set; }
    public long Spells { get; set; }
    public long StatDebuffs { get; set; }
    public long TotalDuration { get; set; }
    public long TotalDurationAfterCC { get; set; }
    public long TotalGames { get; }
    public double WinRate { get; }
    public long Wins { get; set; }
}

/// <summary>
/// Same members as IClassOverviewQueryItem, except that Player replaces Class.
/// </summary>
public interface IPlayerClassOverviewQueryItem
{
    public long AvgCc { get; }
    public double AvgCcPm { get; }
    public long AvgDmgDealt { get; }
    public long AvgDmgDealtPm { get; }
    public long AvgDmgTaken { get; }
    public long AvgDmgTakenPm { get; }
    public long AvgHealed { get; }
    public long AvgHealedPm { get; }
    public long AvgSpells { get; }
    public long AvgSpellsPm { get; }
    public long AvgStatDebuffs { get; }
    public long AvgStatDebuffsPm { get; }
    public long CC { get; set; }
    public long DmgDealt { get; set; }
    public long DmgTaken { get; set; }
    public long Healed { get; set; }
    public long Losses { get; set; }
    public string Player { get; set; }
    public long Spells { get; set; }
    public long StatDebuffs { get; set; }
    public long TotalDuration { get; set; }
    public long TotalDurationAfterCC { get; set; }
    public long TotalGames { get; }
    public double WinRate { get; }
    public long Wins { get; set; }
}

/// <summary>
/// Per-class legacy summary; unlike the overview items, TotalGames is settable here and the counts
/// are int.
/// </summary>
public interface ILegacyClassInformationItemModel
{
    public int ClassId { get; set; }
    public DateTimeOffset LastPlayed { get; set; }
    public int Losses { get; set; }
    public int TotalGames { get; set; }
    public int Wins { get; set; }
}

/// <summary>
/// Legacy scoreboard row for one player in one match, holding both a DateTimeOffset Created_At and
/// a string Created_AtOld.
/// </summary>
public interface ILegacyScoreboard
{
    /// <summary>
    /// AbilitiesUsed and StatDecreases are nullable, while the other counters are plain int.
    /// </summary>
    int? AbilitiesUsed { get; set; }
    string ArenaDuration { get; set; }
    Guid? ArenaId { get; set; }
    int Cc { get; set; }
    string Class { get; set; }
    DateTimeOffset Created_At { get; set; }
    string Created_AtOld { get; set; }
    int DamageDealt { get; set; }
    int DamageTaken { get; set; }
    int Deathblows { get; set; }
    Guid? DraftId { get; set; }
    int Healed { get; set; }
    int MatchId { get; set; }
    string PlayerName { get; set; }
    string Rank { get; set; }
    int SpellsCast { get; set; }
    int? StatDecreases { get; set; }
    string Team { get; set; }
    Guid UserId { get; set; }
    bool Victory { get; set; }
}

/// <summary>
/// Adds one string video id to the legacy scoreboard row.
/// </summary>
public interface IApiLegacyScoreboard : ILegacyScoreboard
{
    public string TwitchVideoId { get; set; }
}

/// <summary>
/// Values are implicit (0 to 17), so reordering members changes their meaning; Any is 0 and
/// Season_3 is 12.
/// </summary>
public enum ESearchRangeType
{
    Any,
    _1_Day,
    _2_Days,
    _3_Days,
    _1_Week,
    _3_Weeks,
    _6_Weeks,
    _9_Weeks,    
    _1_Year,
    _2_Years,
    _3_Years,
    _4_Years,
    Season_3,
    Season_4,
    Season_5,
    Season_6,
    Season_7,
    Season_8,
}

/*
 * Row of aggregated statistics for one player, keyed by the Player string and using the same
 * measures as the class overview. It holds rates, win and loss counts, and durations. It also
 * holds totals, averages and per-Pm averages of damage, healing, CC, spells and stat debuffs.
 */
using Newtonsoft.Json;

namespace Welrenia.Avalon.Communication.DataObject.Web;

public class PlayerClassOverviewItem : IPlayerClassOverviewQueryItem
{
    public double PickRate { get; set; }
    public string Player { get; set; }
    public long Losses { get; set; }
    public long Wins { get; set; }
    public long TotalDurationAfterCC { get; set; }
    public long AvgDmgDealtPm { get; set; }
    public long AvgDmgTakenPm { get; set; }
    public long AvgHealedPm { get; set; }
    /// <summary>
    /// AvgCcPm is a double, while the other averages are long and hold whole numbers only.
    /// </summary>
    public double AvgCcPm { get; set; }
    public long AvgSpellsPm { get; set; }
    public long AvgStatDebuffsPm { get; set; }
    public double WinRate { get; set; }
    public long TotalGames { get; set; }
    public long StatDebuffs { get; set; }
    public long Spells { get; set; }
    public long CC { get; set; }
    public long Healed { get; set; }
    public long DmgTaken { get; set; }
    public long DmgDealt { get; set; }
    public long AvgDmgDealt { get; set; }
    public long AvgDmgTaken { get; set; }
    public long AvgHealed { get; set; }
    public long AvgCc { get; set; }
    public long AvgSpells { get; set; }
    public long AvgStatDebuffs { get; set; }
    public long TotalDuration { get; set; }
}

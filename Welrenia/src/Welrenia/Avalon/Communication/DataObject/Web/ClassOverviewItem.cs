/*
 * Row of aggregated statistics for one class. It holds pick and win rates, win and loss counts,
 * and durations. It also holds totals, averages and per-Pm averages of damage, healing, CC, spells
 * and stat debuffs.
 */
namespace Welrenia.Avalon.Communication.DataObject.Web;

public class ClassOverviewItem : IClassOverviewQueryItem
{
    public double PickRate { get; set; }
    public string Class { get; set; }
    public long Losses { get; set; }
    public long Wins { get; set; }
    public long TotalDurationAfterCC { get; set; }
    public long TotalDuration { get; set; }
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
    public long AvgDmgDealtPm { get; set; }
    public long AvgDmgTakenPm { get; set; }
    public long AvgHealedPm { get; set; }
    /// <summary>
    /// Only this average is a double; the other averages are long and can hold whole numbers only.
    /// </summary>
    public double AvgCcPm { get; set; }
    public long AvgSpellsPm { get; set; }
    public long AvgStatDebuffsPm { get; set; }
    public long AvgCc { get; set; }
    public long AvgSpells { get; set; }
    public long AvgStatDebuffs { get; set; }
}

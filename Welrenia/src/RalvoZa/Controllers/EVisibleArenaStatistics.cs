/*
 * Statistic kinds an arena view can show, numbered implicitly from 0.
 */
namespace RalvoZa.Controllers;

public enum EVisibleArenaStatistics
{
    Damage_Given,
    Damage_Taken,
    Healed,
    Spells_Cast,
    Crowd_Control,
    Kills,
    Abilities_Used,
    Stat_Decreases,
    Interrupt_Duration,
}

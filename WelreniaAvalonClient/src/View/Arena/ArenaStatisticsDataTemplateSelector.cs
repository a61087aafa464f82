/*
 * Picks the WPF data template for an arena statistic kind. When the bound item is an
 * EVisibleArenaStatistics value, each of nine listed kinds maps to its own template property,
 * assigned by whoever declares the selector.
 */
using System.Windows;
using System.Windows.Controls;
using RalvoZa.Controllers;

namespace Welrenia.Avalon.Client.View.Arena;

public class ArenaStatisticsDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate AbilitiesUsedTemplate
    {
        get;
        set;
    }

    public DataTemplate CrowdControlTemplate
    {
        get;
        set;
    }

    public DataTemplate DamageTemplate
    {
        get;
        set;
    }

    public DataTemplate HealedTemplate
    {
        get;
        set;
    }

    public DataTemplate InterruptTemplate
    {
        get;
        set;
    }

    public DataTemplate KillsTemplate
    {
        get;
        set;
    }

    public DataTemplate SpellsTemplate
    {
        get;
        set;
    }

    public DataTemplate StatDebuffTemplate
    {
        get;
        set;
    }

    public DataTemplate TakenTemplate
    {
        get;
        set;
    }

    /// <summary>
    /// A template property left unassigned yields null for its kind, and so does any enum value not
    /// listed in the switch.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // The item must be the enum value itself; an ArenaStatisticCompositeItemModel passed here
        // is another type and falls through to the base selector, which returns null by WPF
        // default.
        if (item is EVisibleArenaStatistics)
        {
            switch ((EVisibleArenaStatistics)item)
            {
                case EVisibleArenaStatistics.Damage_Given:
                    return DamageTemplate;
                case EVisibleArenaStatistics.Damage_Taken:
                    return TakenTemplate;
                case EVisibleArenaStatistics.Healed:
                    return HealedTemplate;
                case EVisibleArenaStatistics.Spells_Cast:
                    return SpellsTemplate;
                case EVisibleArenaStatistics.Crowd_Control:
                    return CrowdControlTemplate;
                case EVisibleArenaStatistics.Kills:
                    return KillsTemplate;
                case EVisibleArenaStatistics.Abilities_Used:
                    return AbilitiesUsedTemplate;
                case EVisibleArenaStatistics.Stat_Decreases:
                    return StatDebuffTemplate;
                case EVisibleArenaStatistics.Interrupt_Duration:
                    return InterruptTemplate;
                default:
                    return null;
            }
        }

        return base.SelectTemplate(item, container);
    }
}

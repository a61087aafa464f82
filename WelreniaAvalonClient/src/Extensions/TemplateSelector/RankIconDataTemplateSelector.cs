/*
 * Picks the WPF template that draws an account rank icon. WPF calls SelectTemplate for each bound
 * item. When the item is an EAccountRank value, the switch returns the template property of the
 * same name, which XAML is expected to assign. Any other item, or an enum value with no case
 * below, falls through to the base selector's result.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.Extensions.TemplateSelector;

/// <summary>
/// Holds one template per rank. A property left unassigned is null, and SelectTemplate returns that
/// null for its rank rather than falling back.
/// </summary>
public class RankIconDataTemplateSelector : DataTemplateSelector
{
    #region Property Setters

    /// <summary>
    /// The properties are grouped by tier name, not by rank order. The switch below is what ties
    /// each property to its enum value.
    /// </summary>
    public DataTemplate Bronze_I_Template { get; set; }
    public DataTemplate Bronze_II_Template { get; set; }
    public DataTemplate Bronze_III_Template { get; set; }
    public DataTemplate Bronze_IV_Template { get; set; }
    public DataTemplate Bronze_V_Template { get; set; }
    public DataTemplate Gold_I_Template { get; set; }
    public DataTemplate Gold_II_Template { get; set; }
    public DataTemplate Gold_III_Template { get; set; }
    public DataTemplate Gold_IV_Template { get; set; }
    public DataTemplate Gold_V_Template { get; set; }
    public DataTemplate Golden_Master_Elite_Template { get; set; }
    public DataTemplate Master_Elite_Template { get; set; }
    public DataTemplate Master_I_Template { get; set; }
    public DataTemplate Master_II_Template { get; set; }
    public DataTemplate Master_III_Template { get; set; }
    public DataTemplate Master_IV_Template { get; set; }
    public DataTemplate Master_V_Template { get; set; }
    public DataTemplate Novice_I_Template { get; set; }
    public DataTemplate Novice_II_Template { get; set; }
    public DataTemplate Novice_III_Template { get; set; }
    public DataTemplate Novice_IV_Template { get; set; }
    public DataTemplate Novice_V_Template { get; set; }
    public DataTemplate Platinum_I_Template { get; set; }
    public DataTemplate Platinum_II_Template { get; set; }
    public DataTemplate Platinum_III_Template { get; set; }
    public DataTemplate Platinum_IV_Template { get; set; }
    public DataTemplate Platinum_V_Template { get; set; }
    public DataTemplate Silver_I_Template { get; set; }
    public DataTemplate Silver_II_Template { get; set; }
    public DataTemplate Silver_III_Template { get; set; }
    public DataTemplate Silver_IV_Template { get; set; }
    public DataTemplate Silver_V_Template { get; set; }
    public DataTemplate Sovereign_Elite_Template { get; set; }
    public DataTemplate Supreme_Master_Elite_Template { get; set; }
    public DataTemplate Unranked_Template { get; set; }
    public DataTemplate Unrivaled_Sovereign_Elite_Template { get; set; }

    #endregion

    /// <summary>
    /// WPF calls this with the item being displayed and the element that will host it. The method
    /// does not use the container itself; it only passes it on to the base call.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // The type test stops other objects, including null, from reaching the unboxing cast. An
        // unboxing cast on the wrong type would throw.
        if (item is EAccountRank)
        {
            // Each case returns at once, so the first match decides the result. An enum value with
            // no case leaves the switch and reaches the base call.
            switch ((EAccountRank)item)
            {
                // Within each tier the cases run from V down to I, in the same order as the tiers.
                // The order is only for reading, since the cases cannot overlap.
                case EAccountRank.Unranked:
                    return Unranked_Template;

                case EAccountRank.Novice_V:
                    return Novice_V_Template;

                case EAccountRank.Novice_IV:
                    return Novice_IV_Template;

                case EAccountRank.Novice_III:
                    return Novice_III_Template;

                case EAccountRank.Novice_II:
                    return Novice_II_Template;

                case EAccountRank.Novice_I:
                    return Novice_I_Template;

                case EAccountRank.Bronze_V:
                    return Bronze_V_Template;

                case EAccountRank.Bronze_IV:
                    return Bronze_IV_Template;

                case EAccountRank.Bronze_III:
                    return Bronze_III_Template;

                case EAccountRank.Bronze_II:
                    return Bronze_II_Template;

                case EAccountRank.Bronze_I:
                    return Bronze_I_Template;

                case EAccountRank.Silver_V:
                    return Silver_V_Template;

                case EAccountRank.Silver_IV:
                    return Silver_IV_Template;

                case EAccountRank.Silver_III:
                    return Silver_III_Template;

                case EAccountRank.Silver_II:
                    return Silver_II_Template;

                case EAccountRank.Silver_I:
                    return Silver_I_Template;

                case EAccountRank.Gold_V:
                    return Gold_V_Template;

                case EAccountRank.Gold_IV:
                    return Gold_IV_Template;

                case EAccountRank.Gold_III:
                    return Gold_III_Template;

                case EAccountRank.Gold_II:
                    return Gold_II_Template;

                case EAccountRank.Gold_I:
                    return Gold_I_Template;

                case EAccountRank.Platinum_V:
                    return Platinum_V_Template;

                case EAccountRank.Platinum_IV:
                    return Platinum_IV_Template;

                case EAccountRank.Platinum_III:
                    return Platinum_III_Template;

                case EAccountRank.Platinum_II:
                    return Platinum_II_Template;

                case EAccountRank.Platinum_I:
                    return Platinum_I_Template;

                case EAccountRank.Master_V:
                    return Master_V_Template;

                case EAccountRank.Master_IV:
                    return Master_IV_Template;

                case EAccountRank.Master_III:
                    return Master_III_Template;

                case EAccountRank.Master_II:
                    return Master_II_Template;

                case EAccountRank.Master_I:
                    return Master_I_Template;

                // The elite ranks have no numbered levels, so each maps to one template.
                case EAccountRank.Master_Elite:
                    return Master_Elite_Template;

                case EAccountRank.Golden_Master_Elite:
                    return Golden_Master_Elite_Template;

                case EAccountRank.Supreme_Master_Elite:
                    return Supreme_Master_Elite_Template;

                case EAccountRank.Sovereign_Elite:
                    return Sovereign_Elite_Template;

                case EAccountRank.Unrivaled_Sovereign_Elite:
                    return Unrivaled_Sovereign_Elite_Template;
            }
        }

        // Reached for non-rank items and for unmatched enum values.
        return base.SelectTemplate(item, container);
    }
}

/*
 * Chooses an icon template for an observer ability or status effect from its SpellIconIndex. The
 * index is bucketed in blocks of 100. Each block below 900 selects one spell or style row
 * template. Indices from 900 through 1699 share AbilityTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Arena;

public class SpellImageTemplateSelector : DataTemplateSelector
{
    public DataTemplate AbilityTemplate
    {
        get;
        set;
    }

    public DataTemplate SpellTemplate0
    {
        get;
        set;
    }

    public DataTemplate SpellTemplate1
    {
        get;
        set;
    }

    public DataTemplate SpellTemplate2
    {
        get;
        set;
    }

    public DataTemplate SpellTemplate3
    {
        get;
        set;
    }

    public DataTemplate SpellTemplate4
    {
        get;
        set;
    }

    public DataTemplate StyleTemplate5
    {
        get;
        set;
    }

    public DataTemplate StyleTemplate6
    {
        get;
        set;
    }

    public DataTemplate StyleTemplate7
    {
        get;
        set;
    }

    public DataTemplate StyleTemplate8
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Items of any other type keep index 0 and so get SpellTemplate0. Worked example: 450 is
        // below 700, not below 300, but below 500 and not below 400, so it returns SpellTemplate4.
        // Negative indices fall into SpellTemplate0.
        var itemIndex = 0;
        // Get item spell icon index
        if (item is ObserverAbilityItemModel ability)
        {
            itemIndex = ability.SpellIconIndex;
        }
        else
        {
            if (item is StatusEffectItemModel status)
            {
                itemIndex = status.SpellIconIndex;
            }
        }
        
        // 0 - 4 Spell Book
        // 5 - 8 Styles Book
        // 9 - 16 Abilities Book
        // Set all row spell template
        if (itemIndex < (7 * 100))
        {
            // Spell Book
            if (itemIndex < (3 * 100))
            {
                // Row one
                if (itemIndex < (1 * 100))
                {
                    return SpellTemplate0;
                }

                // row two
                if (itemIndex < (2 * 100))
                {
                    return SpellTemplate1;
                }

                return SpellTemplate2;
            }

            // Spell Book
            if (itemIndex < (5 * 100))
            {
                // Row one
                if (itemIndex < (4 * 100))
                {
                    return SpellTemplate3;
                }

                // row two
                return SpellTemplate4;
            }

            // Styles Book
            if (itemIndex < (6 * 100))
            {
                // Row one
                return StyleTemplate5;
            }

            if (itemIndex < (7 * 100))
            {
                // Row two
                return StyleTemplate6;
            }
        }

        // Styles Book
        if (itemIndex < (9 * 100))
        {
            // Row one
            if (itemIndex < (8 * 100))
            {
                // Covers 700 through 799; 800 through 899 gets StyleTemplate8.
                return StyleTemplate7;
            }

            // Row two
            return StyleTemplate8;
        }

        // Set abilities book template
        if (itemIndex < (17 * 100))
        {
            // Covers 900 through 1699, e.g. 1234 uses AbilityTemplate.
            return AbilityTemplate;
        }

        // Reached only for indices of 1700 or more; the base DataTemplateSelector returns null.
        return base.SelectTemplate(item, container);
    }
}

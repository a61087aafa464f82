/*
 * Chooses a style-position template for an ObserverAbilityItemModel: Position 5, 6 and 7 select
 * the side, front and rear templates.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Arena;

public class StylePositionDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate DefaultTemplate
    {
        get;
        set;
    }

    public DataTemplate FrontTemplate
    {
        get;
        set;
    }

    public DataTemplate RearTemplate
    {
        get;
        set;
    }

    public DataTemplate SideTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is ObserverAbilityItemModel model)
        {
            switch (model.Position)
            {
                case 5:
                    return SideTemplate;
                case 6:
                    return FrontTemplate;
                case 7:
                    return RearTemplate;
            }
        }

        // Other positions and items of any other type get DefaultTemplate, which is null if
        // unassigned.
        return DefaultTemplate;
    }
}

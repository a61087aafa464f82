/*
 * Chooses a DataTemplate for an ENumberMatchType value so that each comparison kind can have its
 * own layout.
 */
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View;

public class GroupSizeDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate? EqualsTemplate { get; set; }
    public DataTemplate? GreaterThanOrEqualsTemplate { get; set; }
    public DataTemplate? LessThanOrEqualsTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Equals, GreaterThanOrEqual and LessThanOrEqual map to their template properties, which
        // may be null if they were never set. Any other value or item type falls back to the base
        // selector.
        if (item is ENumberMatchType searchRangeType) return searchRangeType switch
        {
            ENumberMatchType.Equals => EqualsTemplate,
            ENumberMatchType.GreaterThanOrEqual => GreaterThanOrEqualsTemplate,
            ENumberMatchType.LessThanOrEqual => LessThanOrEqualsTemplate,
            _ => base.SelectTemplate(item, container)
        };

        return base.SelectTemplate(item, container);
    }
}

/*
 * Picks a WPF data template for each profile filter item by its runtime type, from three templates
 * set through the properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View
{
    public class ProfileFilterItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ClassInformationTemplate { get; set; }
        public DataTemplate FoeTemplate { get; set; }
        public DataTemplate PeerTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Arms are tested in order, so a derived type takes the first arm it matches; any
            // other item, null included, falls through to the base selector, which returns null.
            return item switch
            {
                FoeDataItemModel => FoeTemplate,
                PeerDataItemModel => PeerTemplate,
                ArenaClassInformationItemModel => ClassInformationTemplate,
                _ => base.SelectTemplate(item, container)
            };
        }
    }
}

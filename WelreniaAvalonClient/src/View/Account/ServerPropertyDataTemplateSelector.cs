/*
 * Picks a template for each ServerPropertyItemModel. IsPassword wins over IsBoolean when both are
 * set, and everything else falls to DefaultTemplate. Items of any other type, null included, also
 * get DefaultTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Client.View.Home;
namespace Welrenia.Avalon.Client.View.Account
{
    public class ServerPropertyDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BooleanTemplate { get; set; }

        public DataTemplate DefaultTemplate { get; set; }

        public DataTemplate PasswordTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item,
            DependencyObject container)
        {
            // A template property left unset in XAML makes this return null for the matching case.
            if (item is ServerPropertyItemModel propertyItem)
            {
                if (propertyItem.IsPassword) return PasswordTemplate;
                else if (propertyItem.IsBoolean) return BooleanTemplate;
                else return DefaultTemplate;
            }
            else
            {
                return DefaultTemplate;
            }
        }
    }
}

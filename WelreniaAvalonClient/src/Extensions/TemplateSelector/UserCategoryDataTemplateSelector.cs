/*
 * Chooses the WPF template for a user row by the UserCategory value on a UserItemModel. There is
 * one template property per category. Any other item, or a category with no case, gets the base
 * selector's result.
 */
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Client.Extensions.TemplateSelector;

/// <summary>
/// The five template properties are meant to be set from XAML. An unset property yields null for
/// its category.
/// </summary>
public class UserCategoryDataTemplateSelector : DataTemplateSelector
{
    #region Property Setters

    public DataTemplate FriendTemplate { get; set; }
    public DataTemplate GroupedTemplate { get; set; }
    public DataTemplate NoneTemplate { get; set; }
    public DataTemplate OfflineTemplate { get; set; }
    public DataTemplate OnlineTemplate { get; set; }

    #endregion

    /// <summary>
    /// Unlike the rank selector, this one switches on a property of the item rather than on the
    /// item itself.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Guards the cast below. Null items and items of other types skip straight to the base
        // call.
        if (item is UserItemModel)
        {
            // The category is read only when WPF asks for a template. If UserCategory changes
            // later, the template is not picked again unless something asks WPF to do so.
            switch (((UserItemModel)item).UserCategory)
            {
                case EUserCategory.None:
                    return NoneTemplate;

                case EUserCategory.Online:
                    return OnlineTemplate;

                case EUserCategory.Offline:
                    return OfflineTemplate;

                case EUserCategory.Friend:
                    return FriendTemplate;

                case EUserCategory.Grouped:
                    return GroupedTemplate;
            }
        }

        // Reached for non-UserItemModel items and for category values with no case above.
        return base.SelectTemplate(item, container);
    }
}

/*
 * Chooses a profile picture template for a user: DiscordTemplate when no profile image is set, and
 * ImageTemplate otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Client.View.Login
{
    public class PlayerProfileImageDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DiscordTemplate { get; set; }
        public DataTemplate ImageTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is UserItemModel userItemModel)
            {
                // A null UserImageItemModel or a blank or whitespace ProfileImage also gets
                // DiscordTemplate.
                if (string.IsNullOrWhiteSpace(userItemModel?.UserImageItemModel?.ProfileImage))
                {
                    return this.DiscordTemplate;
                }
                else
                {
                    return this.ImageTemplate;
                }
            }

            // Items that are not user models fall back to the base selector, which returns null.
            return base.SelectTemplate(item, container);
        }
    }
}

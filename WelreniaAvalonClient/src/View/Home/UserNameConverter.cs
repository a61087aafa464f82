using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Welrenia.Avalon.Client.Services;

namespace Welrenia.Avalon.Client.View.Home
{
    /// <summary>
    /// Names users from GroupService.Users. A user id gives that user's name, or the id itself
    /// while no listed user has it. A chat line gives its sender: OverrideUser when set, else the
    /// name of the user with its UserId.
    /// </summary>
    public class UserNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var message = value as ChatMessageItemModel;
            var userId = message?.UserId ?? value as Guid?;
            var name = GroupService.Instance.Users.FirstOrDefault(o => o.UserId == userId)?.Name;
            return message != null ? message.OverrideUser ?? name : name ?? value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

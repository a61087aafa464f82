/*
 * A binding converter that works the same way in both directions. A UserItemModel is cast to
 * ManagementUserItemModel, a ManagementUserItemModel is unwrapped to its ModifiedUser, and any
 * other value, null included, is returned unchanged.
 */
using System;
using System.Windows.Data;
using Welrenia.Avalon.Client.View.Home;
namespace Welrenia.Avalon.Client.View.Account
{
    public class ManagementUserConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is UserItemModel item)
                return (ManagementUserItemModel)item;

            if (value is ManagementUserItemModel model)
            {
                return model.ModifiedUser;
            }

            return value;
        }

        /// <summary>
        /// ConvertBack mirrors Convert exactly, so whichever of the two forms the target hands back
        /// is turned into the other.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is UserItemModel item)
                return (ManagementUserItemModel)item;

            if (value is ManagementUserItemModel model)
            {
                return model.ModifiedUser;
            }

            return value;
        }
    }
}

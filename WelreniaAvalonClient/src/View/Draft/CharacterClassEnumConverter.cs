/*
 * Turns an int from a binding into the class enum; anything that is not a boxed int becomes null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;

namespace Welrenia.Avalon.Client.View.Draft
{
    public class CharacterClassEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int intValue)
            {
                // Goes through byte first. In an unchecked context only the low eight bits
                // survive, so 257 maps like 1.
                return (EAvalonValidClassBans)(byte)intValue;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

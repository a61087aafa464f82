/*
 * Sizes a floating number's text from its value, capped at three times the base size, enlarged by
 * 11% for crits and never below 14. Input that is not an item gets 10. Converting back always
 * returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welrenia.Avalon.Client.View.Arena;

public class FloatingTextSizeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var item = value as FloatingStatItemModel;

        if (item != null)
        {
            float size = 13;
            // For a Value of 100, this gives 2.1 and 27.3, or about 30.3 for a crit. Values of 143
            // and above hit the cap of 3, giving 39. A Value of 0 gives 0, which the floor raises
            // to 14.
            float increase = (float)Math.Min(3, item.Value * .021);

            size *= increase;
            if (item.Crit)
                size *= 1.11f;

            return Math.Max(14d, (double)size);
        }

        return 10d;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}

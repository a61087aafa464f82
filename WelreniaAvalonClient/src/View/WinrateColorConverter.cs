/*
 * Maps a win-rate percentage to one of six shared brushes for display.
 */
using System;
using System.Windows.Media;

namespace Welrenia.Avalon.Client.View {
    public class WinrateColorConverter : System.Windows.Data.IValueConverter {
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) {
            if (value is double doubleValue)
            {
                // Checks run from the top band down using strict greater-than, so a boundary value
                // falls into the lower band. For example, 56 gives HighColorBrush, 51 gives
                // MediumHighColorBrush, 50 gives MediumColorBrush and 42 or less gives
                // LowestColorBrush. Input that is not a double returns null.
                if (doubleValue > 56d)
                    return HighestColorBrush;
                if (doubleValue > 52d)
                    return HighColorBrush;
                if (doubleValue > 50d)
                    return MediumHighColorBrush;
                if (doubleValue > 47d)
                    return MediumColorBrush;
                if (doubleValue > 42d)
                    return LowColorBrush;
                return LowestColorBrush;
            }
            return null;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) {
            return null;
        }

        /// <summary>
        /// These static brushes are shared by every converter instance and every bound element.
        /// </summary>
        public static SolidColorBrush HighestColorBrush = new(Color.FromRgb(130, 218, 172));
        public static SolidColorBrush HighColorBrush = new(Color.FromRgb(148, 218, 130));
        public static SolidColorBrush MediumHighColorBrush = new(Color.FromRgb(218, 200, 130));
        public static SolidColorBrush MediumColorBrush = new(Color.FromRgb(218, 176, 130));
        public static SolidColorBrush LowColorBrush = new(Color.FromRgb(218, 156, 130));
        public static SolidColorBrush LowestColorBrush = new(Color.FromRgb(218, 130, 130));
    }
}

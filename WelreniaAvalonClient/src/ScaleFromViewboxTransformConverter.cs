/*
 * Multi-binding converter that returns the transform of the first visual child of a Viewbox passed
 * as the first value, so a target can be scaled like the Viewbox content. It returns null when no
 * Viewbox is given.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Welrenia.Avalon.Client;

public class ScaleFromViewboxTransformConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var viewbox = values?.ElementAtOrDefault(0) as Viewbox;

        if (viewbox != null)
        {
            var containerVisual = VisualTreeHelper.GetChild(viewbox, 0);
            if (containerVisual != null)
            {
                // The direct cast throws InvalidCastException if that child is not a
                // ContainerVisual.
                return ((ContainerVisual)containerVisual).Transform;
            }
        }

        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return Array.Empty<object>();
    }
}

/*
 * Multi-binding converter that takes a Viewbox as the first value and returns the inverse of the
 * transform on its first visual child, letting a target cancel the Viewbox scaling. It yields null
 * when the first value is not a Viewbox, the child is not a ContainerVisual, it has no transform,
 * or that transform cannot be inverted.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Welrenia.Avalon.Client;

public class ExemptFromViewboxTransformConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var viewbox = values?.ElementAtOrDefault(0) as Viewbox;

        if (viewbox != null)
        {
            var containerVisual = VisualTreeHelper.GetChild(viewbox, 0);
            if (containerVisual != null)
            {
                var visual = containerVisual as ContainerVisual;
                return visual?.Transform?.Inverse as Transform;
            }
        }

        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // Only converts toward the target.
        return Array.Empty<object>();
    }
}

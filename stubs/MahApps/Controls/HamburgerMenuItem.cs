// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.HamburgerMenuItem): written from
// this client's callers.
using System.Windows;

namespace MahApps.Metro.Controls;

/// <summary>
/// A menu entry (not a UIElement) with a Label and a Tag.
/// </summary>
public class HamburgerMenuItem : DependencyObject
{
    public static readonly DependencyProperty LabelProperty =
        DependencyProperty.Register(nameof(Label), typeof(string), typeof(HamburgerMenuItem), new PropertyMetadata(null));

    public static readonly DependencyProperty TagProperty =
        DependencyProperty.Register(nameof(Tag), typeof(object), typeof(HamburgerMenuItem), new PropertyMetadata(null));

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public object Tag
    {
        get => GetValue(TagProperty);
        set => SetValue(TagProperty, value);
    }
}

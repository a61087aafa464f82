// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.DropDownButton): written from this
// client's callers.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

/// <summary>
/// An items control whose drop-down state is IsExpanded.
/// </summary>
public class DropDownButton : ItemsControl
{
    public static readonly DependencyProperty IsExpandedProperty =
        DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(DropDownButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }
}

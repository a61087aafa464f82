// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.DropDownButton): written from this
// client's callers.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

/// <summary>
/// An items control whose default template (Themes/Generic.xaml) is a toggle button and a popup
/// holding the items, open while IsExpanded.
/// </summary>
public class DropDownButton : ItemsControl
{
    static DropDownButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
    }

    public static readonly DependencyProperty IsExpandedProperty =
        DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(DropDownButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }
}

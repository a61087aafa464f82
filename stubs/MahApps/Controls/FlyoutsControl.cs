// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.FlyoutsControl): written from this
// client's callers.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

/// <summary>
/// Holds flyouts on top of each other, each docked to its own edge.
/// </summary>
public class FlyoutsControl : ItemsControl
{
    static FlyoutsControl()
    {
        ItemsPanelProperty.OverrideMetadata(typeof(FlyoutsControl),
            new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)))));
    }
}

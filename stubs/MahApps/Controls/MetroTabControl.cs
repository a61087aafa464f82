// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.MetroTabControl): written from this
// client's callers.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

/// <summary>
/// A tab control whose item containers are MetroTabItems.
/// </summary>
public class MetroTabControl : TabControl
{
    protected override DependencyObject GetContainerForItemOverride()
    {
        return new MetroTabItem();
    }
}

// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.MetroTabItem): written from this
// client's callers.
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

public class MetroTabItem : TabItem
{
}

// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.HamburgerMenuItemCollection):
// written from this client's callers.
using System.Collections.ObjectModel;

namespace MahApps.Metro.Controls;

public class HamburgerMenuItemCollection : ObservableCollection<HamburgerMenuItem>
{
}

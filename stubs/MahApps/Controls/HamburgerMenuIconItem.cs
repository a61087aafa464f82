// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.HamburgerMenuIconItem): written
// from this client's callers.
namespace MahApps.Metro.Controls;

public class HamburgerMenuIconItem : HamburgerMenuItem
{
}

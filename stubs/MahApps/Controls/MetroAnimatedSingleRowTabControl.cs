// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.MetroAnimatedSingleRowTabControl):
// written from this client's callers.
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

public class MetroAnimatedSingleRowTabControl : TabControl
{
}

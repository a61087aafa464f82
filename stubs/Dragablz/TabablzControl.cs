// Stand-in for the Dragablz library (Dragablz.TabablzControl): written from this client's callers.
using System.Windows.Controls;

namespace Dragablz;

/// <summary>
/// A tab control; the client uses only what TabControl offers.
/// </summary>
public class TabablzControl : TabControl
{
}

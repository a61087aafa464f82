// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.Position): written from this
// client's callers.
namespace MahApps.Metro.Controls;

/// <summary>
/// The window edge a flyout docks to.
/// </summary>
public enum Position
{
    Left,
    Right,
    Bottom
}

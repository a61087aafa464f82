// Stand-in for the MahApps.Metro library (MahApps.Metro.ValueBoxes.BooleanBoxes): written from this
// client's callers.
namespace MahApps.Metro.ValueBoxes;

public static class BooleanBoxes
{
    /// <summary>
    /// One shared boxed true.
    /// </summary>
    public static readonly object TrueBox = true;
}

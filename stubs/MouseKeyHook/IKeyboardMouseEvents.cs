// Stand-in for the Gma.System.MouseKeyHook library (Gma.System.MouseKeyHook.IKeyboardMouseEvents):
// written from this client's callers.
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook;

/// <summary>
/// A global keyboard and mouse hook, made by <see cref="Hook.GlobalEvents"/>; disposing it removes
/// the hooks.
/// </summary>
public interface IKeyboardMouseEvents : global::System.IDisposable
{
    /// <summary>
    /// A key went down anywhere on the desktop; setting Handled keeps it from the focused window.
    /// </summary>
    event KeyEventHandler KeyDown;

    /// <summary>
    /// A mouse button went down anywhere on the desktop, at screen coordinates.
    /// </summary>
    event global::System.EventHandler<MouseEventExtArgs> MouseDownExt;
}

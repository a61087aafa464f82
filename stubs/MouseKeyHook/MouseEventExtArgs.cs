// Stand-in for the Gma.System.MouseKeyHook library (Gma.System.MouseKeyHook.MouseEventExtArgs):
// written from this client's callers.
namespace Gma.System.MouseKeyHook;

public class MouseEventExtArgs : global::System.Windows.Forms.MouseEventArgs
{
    public MouseEventExtArgs(global::System.Windows.Forms.MouseButtons buttons, int clicks, int x, int y, int delta)
        : base(buttons, clicks, x, y, delta)
    {
    }
}

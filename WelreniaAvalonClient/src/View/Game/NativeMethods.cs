using System;
using System.Runtime.InteropServices;

namespace Welrenia.Avalon.Client.View.Game;

/// <summary>
/// Win32 calls for the embedded game window.
/// </summary>
public static class NativeMethods
{
    /// <summary>
    /// nCmdShow 0 (SW_HIDE) hides the window; GameViewModel uses it while the game is starting.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
}

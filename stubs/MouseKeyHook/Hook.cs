// Stand-in for the Gma.System.MouseKeyHook library (Gma.System.MouseKeyHook.Hook): written from
// this client's callers. It sets Windows' low-level keyboard and mouse hooks, which call back on
// the thread that made them while it pumps window messages (the WPF UI thread does).
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook;

public static class Hook
{
    /// <summary>
    /// Hooks the keyboard and mouse input of the whole desktop.
    /// </summary>
    public static IKeyboardMouseEvents GlobalEvents()
    {
        return new GlobalHooks();
    }

    private sealed class GlobalHooks : IKeyboardMouseEvents
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WH_MOUSE_LL = 14;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;

        // The delegates are kept in fields so they live as long as the native hooks that call them.
        private readonly HookProc _keyboardProc;
        private readonly HookProc _mouseProc;
        private nint _keyboardHook;
        private nint _mouseHook;

        public event KeyEventHandler KeyDown;
        public event EventHandler<MouseEventExtArgs> MouseDownExt;

        public GlobalHooks()
        {
            _keyboardProc = KeyboardProc;
            _mouseProc = MouseProc;
            var module = GetModuleHandle(null);
            _keyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, _keyboardProc, module, 0);
            _mouseHook = SetWindowsHookEx(WH_MOUSE_LL, _mouseProc, module, 0);
        }

        public void Dispose()
        {
            if (_keyboardHook != 0) UnhookWindowsHookEx(_keyboardHook);
            if (_mouseHook != 0) UnhookWindowsHookEx(_mouseHook);
            _keyboardHook = 0;
            _mouseHook = 0;
        }

        private nint KeyboardProc(int code, nint message, nint info)
        {
            if (code >= 0 && (message == WM_KEYDOWN || message == WM_SYSKEYDOWN))
            {
                // The hook data starts with the virtual-key code.
                var args = new KeyEventArgs((Keys)Marshal.ReadInt32(info) | Control.ModifierKeys);
                KeyDown?.Invoke(this, args);
                if (args.Handled) return 1;
            }

            return CallNextHookEx(_keyboardHook, code, message, info);
        }

        private nint MouseProc(int code, nint message, nint info)
        {
            var button = message switch
            {
                WM_LBUTTONDOWN => MouseButtons.Left,
                WM_RBUTTONDOWN => MouseButtons.Right,
                WM_MBUTTONDOWN => MouseButtons.Middle,
                _ => MouseButtons.None
            };
            if (code >= 0 && button != MouseButtons.None)
            {
                // The hook data starts with the cursor's screen point.
                MouseDownExt?.Invoke(this, new MouseEventExtArgs(button, 1, Marshal.ReadInt32(info), Marshal.ReadInt32(info, 4), 0));
            }

            return CallNextHookEx(_mouseHook, code, message, info);
        }

        private delegate nint HookProc(int code, nint message, nint info);

        [DllImport("user32.dll", EntryPoint = "SetWindowsHookExW")]
        private static extern nint SetWindowsHookEx(int hookId, HookProc proc, nint module, uint threadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(nint hook);

        [DllImport("user32.dll")]
        private static extern nint CallNextHookEx(nint hook, int code, nint message, nint info);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandleW", CharSet = CharSet.Unicode)]
        private static extern nint GetModuleHandle(string moduleName);
    }
}

// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.HotKey): written from this client's
// callers.
using System;
using System.Windows.Input;

namespace MahApps.Metro.Controls;

/// <summary>
/// A key with its modifier keys; two hot keys are equal when both parts are.
/// </summary>
public class HotKey : IEquatable<HotKey>
{
    public HotKey(Key key, ModifierKeys modifierKeys = ModifierKeys.None)
    {
        Key = key;
        ModifierKeys = modifierKeys;
    }

    public Key Key { get; }

    public ModifierKeys ModifierKeys { get; }

    public bool Equals(HotKey other)
    {
        return other != null && Key == other.Key && ModifierKeys == other.ModifierKeys;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as HotKey);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Key, ModifierKeys);
    }

    /// <summary>
    /// For example "Ctrl+Shift+A".
    /// </summary>
    public override string ToString()
    {
        var text = string.Empty;
        if (ModifierKeys.HasFlag(ModifierKeys.Control))
        {
            text += "Ctrl+";
        }

        if (ModifierKeys.HasFlag(ModifierKeys.Shift))
        {
            text += "Shift+";
        }

        if (ModifierKeys.HasFlag(ModifierKeys.Alt))
        {
            text += "Alt+";
        }

        if (ModifierKeys.HasFlag(ModifierKeys.Windows))
        {
            text += "Win+";
        }

        return text + Key;
    }
}

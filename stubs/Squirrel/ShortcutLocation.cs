// Stand-in for the Squirrel library (Squirrel.ShortcutLocation): written from this client's callers.
using System;

namespace Squirrel;

[Flags]
public enum ShortcutLocation
{
    None = 0,
    StartMenu = 1,
    Desktop = 2
}

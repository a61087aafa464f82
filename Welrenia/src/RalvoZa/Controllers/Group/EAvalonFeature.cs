/*
 * Feature flags: None is 1, Add_Bots_Draft_Lobby is 4 (2 << 1), and All sets every bit.
 */
using System;
using System.ComponentModel;

namespace RalvoZa.Controllers.Group;

[Flags]
public enum EAvalonFeature
{
    [Description("None")]
    None = 1,

    [Description("Adds Dummy items to test Draft Lobby if Members < 4")]
    Add_Bots_Draft_Lobby = 2 << 1,

    All = int.MaxValue
}

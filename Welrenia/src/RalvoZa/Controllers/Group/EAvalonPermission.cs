/*
 * Permission flags for users, each member a distinct bit, combined with bitwise OR; the
 * Description attributes carry display text. Each member after None is 2 shifted left by n, so
 * values run from 4 up to 131072.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RalvoZa.Controllers.Group;

[Flags]
public enum EAvalonPermission
{
    /// <summary>
    /// None is 1, not 0, so a value holding only None still has a bit set and is nonzero.
    /// </summary>
    [Description("None")]
    None = 1,

    /// <summary>
    /// 2 &lt;&lt; 1 is 4, and each later member doubles it: Send_Messages is 512 and View_Lobby is
    /// 2048, so together they make 2560.
    /// </summary>
    [Description("Allows users to change their Avalon In-Game Name.")]
    Change_Name = 2 << 1,

    [Description("Allows users to change their Avalon In-Game Avatar Image.")]
    Change_Avatar = 2 << 2,

    [Description("Allows users to create, edit, and start lobbies.")]
    Create_Lobby = 2 << 3,

    [Description("Allows users to invite other users to group.")]
    Group_Invite = 2 << 4,

    [Description("Allows users to observe ongoing games in the Arena.")]
    Join_Observer = 2 << 5,

    [Description("Allows users to view Online Users.")]
    View_Online_Users = 2 << 6,

    [Description("Allows users to view Online Users.")]
    View_Offline_Users = 2 << 7,

    [Description("Allows users to send chat messages.")]
    Send_Messages = 2 << 8,

    [Description("Allows users to view Observer List and Details.")]
    View_Observer = 2 << 9,

    [Description("Allows users to view Lobby List and Details.")]
    View_Lobby = 2 << 10,

    [Description("Requires users to be member of designated Discord Role.")]
    Login_Role_Bypass = 2 << 11,

    [Description("Allows users to login using Legacy Client.")]
    Login_Legacy = 2 << 12,

    [Description("Allows users to view Arena fights as Observer.")]
    View_Arena_As_Observer = 2 << 13,

    [Description("Allows users to join Captain slot during a Draft.")]
    Join_Captain = 2 << 14,

    [Description("Allows users to post comments.")]
    Post_Comments = 2 << 15,

    [Description("Allows users to observe any arena fight, whatever their other permissions.")]
    ObserverOverride = 2 << 16,

    /// <summary>
    /// int.MaxValue sets bits 0 to 30, so All contains every member above, None included, and
    /// HasFlag returns true for each of them.
    /// </summary>
    All = int.MaxValue,
}

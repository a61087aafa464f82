/*
 * Contract for a chat channel: its name, read-only size and id lists for moderators and users, and
 * fixed or whisper flags.
 */
using System;
using System.Collections.Generic;

namespace DOL.Controllers;

public interface IAvalonChannelInformation
{
    public string ChannelName { get; set; }
    public int ChannelSize { get; }
    public List<Guid> ModeratorsIds { get; }
    public List<Guid> UserIds { get; }
    public bool IsFixedChannel { get; set; }
    public bool IsWhisperChannel { get; set; }
}

/*
 * Pairs a chat event kind with the channel it applies to.
 */
using DOL.Controllers;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class ChannelUpdatedEvent
{
    public ESignalRChatEvent ChatEvent { get; set; }

    public AvalonChatChannel Channel { get; set; }
}

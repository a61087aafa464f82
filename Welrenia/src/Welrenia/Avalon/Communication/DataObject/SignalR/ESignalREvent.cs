/*
 * Explicitly numbered event and request codes for SignalR messaging, with one enum per area:
 * arena, account, chat, draft, group and lobby. Because every value is written out, renaming a
 * member keeps its number, but renumbering changes its meaning.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public enum ESignalRArenaEvent
{
    AskReady = 0,
    FindingMatch = 1,
    CancelFindingMatch = 2,
    CancelArenaReady = 3,
}

public enum ESignalRAvalonEvent
{
    KickLogin = 0,
    SelectedCharacterChangeRequest = 1,
    DraftGameCompleted = 2,
}

public enum ESignalRChatEvent
{
    ChannelUpdated = 0,
    LeaveChannel = 1,
    AvalonChatMessage = 2,
}

/// <summary>
/// This enum is separate from ESignalRChatEvent, so LeaveChannel appears in both with different
/// values, 1 here and 4 there.
/// </summary>
public enum ESignalRChatRequest
{
    SendMessage = 0,
    InviteUser = 1,
    JoinChannel = 2,
    JoinChannelById = 3,
    LeaveChannel = 4,
    LeaveChannelById = 5,
    SendCommand = 6,
    OnLogin = 7,
}

public enum ESignalRDraftEvent
{
    DraftStatusUpdate = 0,
}

public enum ESignalRGroupEvent
{
    GroupUpdated = 0,
}

public enum ESignalRLobbyEvent
{
    CancelLobbyInvite = 0,
    AcceptLobbyInvite = 1,
    RemoveLobbyMember = 2,
    AddLobbyMember = 3,
    CloseLobby = 4,
    LobbyStatusChange = 5,
}

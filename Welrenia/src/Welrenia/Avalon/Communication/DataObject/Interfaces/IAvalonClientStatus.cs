/*
 * Client lobby and draft status contract: ready, ready-check and looking-for-group flags, an admin
 * flag, a draft role, and a read-only spectating flag.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;

namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IAvalonClientStatus
{
    public bool IsReadyLobby { get; set; }
    public bool IsAdmin { get; set; }
    public bool IsReady { get; set; }
    public bool IsNotReady { get; set; }
    public bool IsReadyCheck { get; set; }
    public bool IsNotReadyCheck { get; set; }
    public bool IsLookingForGroup { get; set; }
    public bool IsSpectating { get; }
    public EDraftRole DraftRole { get; set; }
}

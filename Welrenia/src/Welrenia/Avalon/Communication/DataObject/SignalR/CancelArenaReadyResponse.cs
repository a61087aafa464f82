namespace Welrenia.Avalon.Communication.DataObject.SignalR;

/// <summary>
/// Sent when a player declines the ready prompt for this arena.
/// </summary>
public class CancelArenaReadyResponse : IEventResponse
{
    /// <summary>
    /// The Id of the arena being declined
    /// </summary>
    public Guid ArenaId { get; set; }
    
    public string DecliningPlayerName { get; set; }
}

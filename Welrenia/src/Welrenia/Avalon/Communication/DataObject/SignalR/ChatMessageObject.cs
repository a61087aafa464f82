/*
 * Chat message attachment implementing IChatMessageObject, holding a display name, action, int Id,
 * Guid UniqueId, Index and free-form CustomData.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class ChatMessageObject : IChatMessageObject
{
    public string DisplayName { get; set; }
    
    public EChatMessageAction Action { get; set; }
    
    public int Id { get; set;}
    
    public Guid UniqueId { get; set; }
    
    public int Index { get; set; }
    
    public string CustomData { get; set; }
}

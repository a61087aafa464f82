/*
 * Event payload naming, by Guid, the draft that has completed.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class DraftGameCompleted : IEventResponse
{
    public Guid DraftId { get; set; }
}

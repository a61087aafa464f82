/*
 * Event payload with no fields; its type alone signals the event.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class AvalonPlayerEnteredGame : IEventResponse
{
}

/*
 * Event payload with no fields; receiving the type is the signal.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class ToggleRecorderView : IEventResponse
{
}

/*
 * Base for SignalR event subscriptions: subclasses supply BaseType and EventType, and ProcessEvent
 * passes each received argument to BaseAction in order.
 */
using Welrenia.Avalon.Communication.Annotations;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public abstract class ISignalREventSubscription
{
    public static Action<SignalRLogItem> GlobalEventAction;
    public Action<object> BaseAction;
    public abstract object BaseType { get; set; }
    public abstract Enum EventType { get; set; }
    
    public async Task ProcessEvent([ItemCanBeNull] object[] obj)
    {
        // OfType drops null elements, so BaseAction never receives null.
        var events = obj.OfType<object>();

        foreach (var evt in events)
        {
            BaseAction?.Invoke(evt);
        }
    }
}

/*
 * Event payload carrying a single Message string for a login kick.
 */
using System.Runtime.Serialization;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class KickLoginRequest : IEventResponse
{
    [DataMember]
    public string Message { get; set; }
}

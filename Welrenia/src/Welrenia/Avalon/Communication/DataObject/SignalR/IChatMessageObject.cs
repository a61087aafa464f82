/*
 * Contract pairing a chat message action with custom data, a display name, ids and an index.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;


public interface IChatMessageObject
{
    EChatMessageAction Action { get; set; }
    string CustomData { get; set; }
    string DisplayName { get; set; }
    int Id { get; set; }
    int Index { get; set; }
    Guid UniqueId { get; set; }
}

/*
 * Carries one chat message object as a plain data holder for IChatMessageObject, and its
 * auto-properties raise no change notifications.
 */
using Welrenia.Avalon.Communication.DataObject.SignalR;
using System;

namespace Welrenia.Avalon.Client.View.Home
{
    public class UniqueChatObjectItemModel : IChatMessageObject
    {
        public string DisplayName { get; set; }
        public EChatMessageAction Action { get; set; }
        public int Id { get; set; }
        public Guid UniqueId { get; set; }
        public int Index { get; set; }
        public string CustomData { get; set; }
    }
}

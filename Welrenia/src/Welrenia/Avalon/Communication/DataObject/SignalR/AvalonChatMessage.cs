/*
 * Chat message marked both Serializable and DataContract, and implementing the client view's
 * IChatMessageItemModel. It names the destination by ChannelId and Channel, and the sender and
 * target by Guid. It also carries the message type and origin flags, and can attach a
 * ChatMessageObject and an OverrideUser string.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

[Serializable]
[DataContract]
public class AvalonChatMessage : IChatMessageItemModel
{
    /// <summary>
    /// The server channel id to send the message to
    /// </summary>
    [DataMember]
    public Guid ChannelId { get; set; }

    [DataMember]
    public bool IsSentFromGame { get; set; }
    
    [DataMember]
    public string Channel { get; set; }
    
    [DataMember]
    public string Message { get; set; }
    
    [DataMember]
    public EChatMessageType MessageType { get; set; }
    
    [DataMember]
    public Guid TargetId { get; set; }
    
    [DataMember]
    public Guid UserId { get; set; }
    
    [DataMember]
    public ChatMessageObject UniqueChatObject { get; set; }

    [DataMember]
    public bool IsReturnMessage { get; set; }

    [DataMember]
    public string OverrideUser { get; set; }
}

using DOL.Controllers;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.SignalR;
using Xunit;

namespace Welrenia.Tests.Services;

public class ChatMessageParsingTests
{
    private readonly ChatService _chat = new(null, null);
    private readonly ChatChannelItemModel _channel = new() { ChannelId = Guid.NewGuid(), ChannelName = "Arena" };

    [Fact]
    public void JoinCommand_IsSentAsCommand()
    {
        var message = _chat.GetChatMessage("/join Veterans", _channel);

        Assert.Equal(EChatMessageType.CHAT_COMMAND, message.MessageType);
        Assert.Equal("/join Veterans", message.Message);
    }

    [Fact]
    public void Whisper_TargetsTheUser_AndCarriesOnlyTheText()
    {
        var bob = Guid.NewGuid();

        var message = _chat.GetChatMessage("/w Bob see you there", _channel, bob);

        Assert.Equal(EChatMessageType.DirectMsg, message.MessageType);
        Assert.Equal(bob, message.TargetId);
        Assert.Equal("see you there", message.Message);
    }

    [Fact]
    public void PlainText_IsAUserMessageToTheChannel()
    {
        var message = _chat.GetChatMessage("good game", _channel);

        Assert.Equal(EChatMessageType.User, message.MessageType);
        Assert.Equal(_channel.ChannelId, message.ChannelId);
        Assert.Equal(Guid.Empty, message.TargetId);
        Assert.Equal("good game", message.Message);
    }

    [Fact]
    public void TextInAWhisperChannel_GoesToThatChannelsUser()
    {
        var partner = new ChatChannelItemModel { ChannelId = Guid.NewGuid(), IsWhisperChannel = true };

        var message = _chat.GetChatMessage("hi", partner);

        Assert.Equal(EChatMessageType.DirectMsg, message.MessageType);
        Assert.Equal(partner.ChannelId, message.TargetId);
    }
}

[Collection(nameof(LoginServiceCollection))]
public class ChatHubRequestTests
{
    private readonly ServiceHost _host = new();

    [Fact]
    public async Task SendMessage_SendsTheMessageToTheChannel()
    {
        var channel = new ChatChannelItemModel { ChannelId = Guid.NewGuid(), ChannelName = "Arena" };
        var message = _host.ChatService.GetChatMessage("good game", channel);

        await _host.ChatService.SendMessage(message, channel);

        var (method, arguments) = Assert.Single(_host.Hub.Sent);
        Assert.Equal(nameof(ESignalRChatRequest.SendMessage), method);
        var sent = Assert.IsType<AvalonChatMessage>(Assert.Single(arguments));
        Assert.Equal(channel.ChannelId, sent.ChannelId);
        Assert.Equal("good game", sent.Message);
    }

    [Fact]
    public async Task JoinCommand_JoinsTheNamedChannel()
    {
        var message = _host.ChatService.GetChatMessage("/join Veterans", null);

        await _host.ChatService.SendCommand(message);

        var (method, arguments) = Assert.Single(_host.Hub.Sent);
        Assert.Equal(nameof(ESignalRChatRequest.JoinChannel), method);
        Assert.Equal("Veterans", Assert.Single(arguments));
    }

    [Fact]
    public async Task JoinChannelById_SendsTheChannelId()
    {
        await _host.ChatService.JoinChannelById(AvalonChatChannel.AvalonWelreniaChannelId);

        var (method, arguments) = Assert.Single(_host.Hub.Sent);
        Assert.Equal(nameof(ESignalRChatRequest.JoinChannelById), method);
        Assert.Equal(AvalonChatChannel.AvalonWelreniaChannelId, Assert.Single(arguments));
    }
}

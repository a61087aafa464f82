using System.Net;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.SignalR.Protocol;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Welrenia.Avalon.Client.Services;
using Xunit;

namespace Welrenia.Tests.Services;

/// <summary>
/// LoginService keeps its last instance in LoginService.Instance, so the tests that build one
/// run one at a time in this collection.
/// </summary>
[CollectionDefinition(nameof(LoginServiceCollection))]
public class LoginServiceCollection
{
}

/// <summary>
/// The services as App wires them, with a hub connection that records what is sent instead of
/// connecting.
/// </summary>
public sealed class ServiceHost
{
    public ServiceHost()
    {
        MessageService = new MessageService();
        GameService = new GameService();
        SubscriptionService = new SubscriptionService(MessageService, GameService);
        LoginService = new LoginService(SubscriptionService, GameService, MessageService);
        LoginService.SignalRChatClient = Hub;
        ChatService = new ChatService(LoginService, null);
    }

    public MessageService MessageService { get; }
    public GameService GameService { get; }
    public SubscriptionService SubscriptionService { get; }
    public LoginService LoginService { get; }
    public ChatService ChatService { get; }
    public RecordingHub Hub { get; } = new();
}

public sealed class RecordingHub : HubConnection
{
    public RecordingHub()
        : base(new NoConnectionFactory(), new JsonHubProtocol(), new DnsEndPoint("localhost", 1),
            new ServiceCollection().BuildServiceProvider(), NullLoggerFactory.Instance)
    {
    }

    public List<(string Method, object[] Arguments)> Sent { get; } = new();

    public override Task SendCoreAsync(string methodName, object[] args, CancellationToken cancellationToken = default)
    {
        Sent.Add((methodName, args));
        return Task.CompletedTask;
    }

    private sealed class NoConnectionFactory : IConnectionFactory
    {
        public ValueTask<ConnectionContext> ConnectAsync(EndPoint endpoint, CancellationToken cancellationToken = default) =>
            throw new NotSupportedException();
    }
}

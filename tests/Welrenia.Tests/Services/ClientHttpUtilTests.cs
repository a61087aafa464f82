/*
 * Sends typed request objects through the client's HttpUtil to a local loopback server and checks
 * what arrives: the HTTP verb, whether properties travel in the JSON body or the query string,
 * and, with logging on, the recorded web request. Each test awaits server.Handled before reading
 * what the server captured. The class joins LoginServiceCollection because ServiceHost builds a
 * LoginService, and that collection runs such tests one at a time.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Welrenia.Avalon.Communication.DataObject.Web;
using RalvoZa.Controllers.Lobby.Lobby;
using Xunit;
using ClientHttpUtil = Welrenia.Avalon.Client.Services.HttpUtil;

namespace Welrenia.Tests.Services;

[Collection(nameof(LoginServiceCollection))]
public class ClientHttpUtilTests
{
    private readonly ServiceHost _host = new();

    [Fact]
    public async Task PostRoute_SendsJsonBody_AndIsLoggedWithItsVerb()
    {
        // Switched on so the request lands in MessageService.WebRequests, which the last assert
        // reads as a single POST entry.
        _host.MessageService.IsServerApiLoggingEnabled = true;
        using var server = new LoopbackServer("{\"Success\":true}");
        using var client = server.CreateClient();

        await ClientHttpUtil.Request(client, new GetScoreboards { ArenaNickname = "Zed" });
        // Awaited so the captured method, body and URL are complete before the asserts read them.
        await server.Handled;

        Assert.Equal("POST", server.Method);
        Assert.Contains("\"Zed\"", server.Body);
        Assert.Equal(ERouteVerb.POST, Assert.Single(_host.MessageService.WebRequests).Verb);
    }

    [Fact]
    public async Task GetRoute_SendsPropertiesInTheQuery()
    {
        using var server = new LoopbackServer("{\"Success\":true}");
        using var client = server.CreateClient();
        var userId = Guid.NewGuid();

        await ClientHttpUtil.Request(client, new GetUser { UserId = userId });
        await server.Handled;

        Assert.Equal("GET", server.Method);
        Assert.Contains("UserId=" + userId, server.Url.Query);
    }

    [Fact]
    public async Task LinkAccount_SendsThePasswordInTheBody_NotTheUrl()
    {
        using var server = new LoopbackServer("{\"Success\":true}");
        using var client = server.CreateClient();

        await ClientHttpUtil.Request(client, new LinkAccount { AccountName = "Ann", Password = "hunter2" });
        await server.Handled;

        // The whole URL, query included, must not hold the password; it is expected only in the
        // JSON body.
        Assert.DoesNotContain("hunter2", server.Url.ToString());
        Assert.Contains("\"hunter2\"", server.Body);
    }

    [Fact]
    public void GuidList_IsJoinedInTheQuery()
    {
        var first = Guid.NewGuid();
        var second = Guid.NewGuid();

        var query = ClientHttpUtil.ToQueryString(new ListLobbies { Lobbies = { first, second } });

        // The ids are joined as "first,second" and the value is escaped once, so the comma arrives
        // as %2C.
        Assert.Equal("Lobbies=" + Uri.EscapeDataString(first + "," + second), query);
    }
}

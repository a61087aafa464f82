using System.Reflection;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Welrenia.Avalon.Communication.DataObject.Web;
using Xunit;

namespace Welrenia.Tests.Start;

/// <summary>
/// The client's own HttpUtil.Request, against a loopback listener.
/// </summary>
public class ClientHttpUtilTests
{
    public ClientHttpUtilTests()
    {
        // Request reads LoginService.Instance.MessageService (request logging, off here). A
        // LoginService built without its constructor keeps the test free of the other services.
        var loginService = (LoginService)RuntimeHelpers.GetUninitializedObject(typeof(LoginService));
        loginService.MessageService = new MessageService();
        typeof(LoginService).GetProperty(nameof(LoginService.Instance), BindingFlags.Public | BindingFlags.Static)!
                            .SetValue(null, loginService);
    }

    [Fact]
    public async Task Get_SendsPropertiesInQuery()
    {
        using var server = new LoopbackServer("{\"Success\":true,\"User\":{\"Name\":\"Alice\"}}");
        using var client = server.CreateClient();
        var userId = Guid.NewGuid();

        var response = await HttpUtil.Request(client, new GetUser { UserId = userId });

        Assert.True(server.Handled.Wait(TimeSpan.FromSeconds(5)));
        Assert.Equal("GET", server.Method);
        Assert.Equal("/api/avalon/GetUser", server.Url.AbsolutePath);
        Assert.Contains("UserId=" + userId, server.Url.Query);
        Assert.Equal("Alice", response.User.Name);
    }

    [Fact]
    public async Task Post_SendsJsonBody()
    {
        using var server = new LoopbackServer("{\"Success\":true}");
        using var client = server.CreateClient();

        var response = await HttpUtil.Request(client, new GetScoreboards { ArenaNickname = "Zed" });

        Assert.True(server.Handled.Wait(TimeSpan.FromSeconds(5)));
        Assert.Equal("POST", server.Method);
        Assert.Equal("", server.Url.Query);
        Assert.StartsWith("application/json", server.ContentType);
        Assert.Contains("\"ArenaNickname\":\"Zed\"", server.Body);
        Assert.True(response.Success);
    }
}

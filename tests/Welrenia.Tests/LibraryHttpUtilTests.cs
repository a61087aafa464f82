using Newtonsoft.Json.Linq;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Welrenia.Avalon.Communication.DataObject.DTO.Equipment;
using Welrenia.Avalon.Communication.DataObject.Web;
using Welrenia.Avalon.Communication.Util;
using Xunit;

namespace Welrenia.Tests;

public class LibraryHttpUtilTests
{
    [Fact]
    public void ToQueryString_JoinsPrimitiveCollections_LeavesOutNulls()
    {
        var request = new GetScoreboards { ArenaNickname = null, Classes = { 1, 2, 3 }, Foes = { "Ann", "Bo b" } };

        var query = request.ToQueryString();

        Assert.Contains("Classes=1%2C2%2C3", query);
        Assert.Contains("Foes=Ann%2CBo%20b", query);
        Assert.Contains("ResultLimit=5", query);
        Assert.DoesNotContain("ArenaNickname", query);
    }

    [Fact]
    public void ToQueryString_WritesComplexCollectionsAsJson()
    {
        var request = new UpdateEquipmentPreview { Items = new List<AvalonEquipmentItem> { new() { Name = "Helm", Model = 7 } } };

        var query = request.ToQueryString();
        var items = Uri.UnescapeDataString(query.Split('&').Single(p => p.StartsWith("Items=")).Substring(6));

        Assert.Equal("Helm", JArray.Parse(items)[0]["Name"]!.ToString());
        Assert.Throws<ArgumentNullException>(() => HttpUtil.ToQueryString(null));
    }

    [Fact]
    public async Task Request_Get_SendsPropertiesInQuery_AndReadsTypedResponse()
    {
        using var server = new LoopbackServer("{\"Success\":true,\"User\":{\"Name\":\"Alice\"}}");
        using var client = server.CreateClient();

        var response = await client.Request(new GetUser { UserId = Guid.Empty });
        await server.Handled;

        Assert.Equal("GET", server.Method);
        Assert.Equal("/api/avalon/GetUser", server.Url.AbsolutePath);
        Assert.Contains("UserId=" + Guid.Empty, server.Url.Query);
        Assert.True(response.Success);
        Assert.Equal("Alice", response.User.Name);
    }

    [Theory]
    [InlineData("POST")]
    [InlineData("PUT")]
    [InlineData("PATCH")]
    public async Task Request_BodyVerbs_SendJson(string verb)
    {
        using var server = new LoopbackServer("{\"Success\":true}");
        using var client = server.CreateClient();

        switch (verb)
        {
            case "POST": await client.Request(new GetScoreboards { ArenaNickname = "Zed" }); break;
            case "PUT": await client.Request(new UpdateEquipmentPreset { Preset = new AvalonEquipmentPreset { PresetName = "Zed" } }); break;
            default: await client.Request(new UpdateEquipmentPreview { Items = new() { new() { Name = "Zed" } } }); break;
        }
        await server.Handled;

        Assert.Equal(verb, server.Method);
        Assert.Equal("", server.Url.Query);
        Assert.StartsWith("application/json", server.ContentType);
        Assert.Contains("\"Zed\"", server.Body);
    }

    [Fact]
    public async Task Request_Failure_ReachesOutException_AndReturnsDefault()
    {
        using var server = new LoopbackServer("not json");
        using var client = server.CreateClient();
        Exception caught = null;

        var response = await client.Request(new GetUser(), new HttpUtil.AvalonRequestOptions { OutException = e => caught = e });

        Assert.Null(response);
        Assert.NotNull(caught);
    }
}

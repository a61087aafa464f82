using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Runtime.CompilerServices;
using RalvoZa.Controllers.Lobby.Lobby;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Xunit;

namespace Welrenia.Tests.Home;

public class HomeRulesTests
{
    // D1: a user who is not grouped with others and not a friend is listed by connection status.
    [Theory]
    [InlineData(EUserConnectionStatus.Online, EUserCategory.Online)]
    [InlineData(EUserConnectionStatus.Offline, EUserCategory.Offline)]
    [InlineData(EUserConnectionStatus.None, EUserCategory.None)]
    public void UserCategory_FollowsConnectionStatus(EUserConnectionStatus status, EUserCategory expected)
    {
        var user = new UserItemModel { UserConnectionStatus = status };

        Assert.Equal(expected, user.UserCategory);
    }

    // D1: being grouped with at least one other player wins over the connection status; a group
    // of one does not count. The group setters look the group up in the running services, so the
    // two backing fields are set directly.
    [Fact]
    public void UserCategory_GroupedWithOthersWinsOverStatus()
    {
        var user = new UserItemModel { UserConnectionStatus = EUserConnectionStatus.Online };
        SetField(user, "_isGrouped", (bool?)true);
        SetField(user, "_groupCount", (int?)1);
        Assert.Equal(EUserCategory.Online, user.UserCategory);

        SetField(user, "_groupCount", (int?)2);
        Assert.Equal(EUserCategory.Grouped, user.UserCategory);
    }

    // D2: the "Last online" text names only the largest elapsed unit; a few seconds is "just now".
    [Fact]
    public void LastOnline_NamesTheLargestUnit()
    {
        Assert.Equal("1y ago", TimeSpan.FromDays(400).PeriodOfTimeOutput());
        Assert.Equal("1mo ago", TimeSpan.FromDays(45).PeriodOfTimeOutput());
        Assert.Equal("3h ago", new TimeSpan(3, 20, 0).PeriodOfTimeOutput());
        Assert.Equal("just now", TimeSpan.FromSeconds(4).PeriodOfTimeOutput());
    }

    // D5: the editable name must start upper-case and hold 3-18 letters.
    [Theory]
    [InlineData("Abc", true)]
    [InlineData("Abcdefghijklmnopqr", true)]
    [InlineData("abc", false)]
    [InlineData("Ab", false)]
    [InlineData("Abcdefghijklmnopqrs", false)]
    [InlineData("Ab1c", false)]
    public void EditableName_AcceptsOnlyTheNamePattern(string name, bool valid)
    {
        var loginService = (LoginService)RuntimeHelpers.GetUninitializedObject(typeof(LoginService));

        var exception = Record.Exception(() => { loginService.EditableName = name; });

        if (valid)
            Assert.Null(exception);
        else
            Assert.IsType<ValidationException>(exception);
    }

    // D8: the ordering option asks the list to re-sort only when it really changes.
    [Fact]
    public void FriendListOrdering_RaisesRefreshOnlyOnChange()
    {
        var options = new FriendListFilteringOptions();
        var raised = new List<bool>();
        options.FriendListRefreshRequired += raised.Add;

        options.IsOrderingByLastOnline = true;
        options.IsOrderingByLastOnline = false;

        Assert.Equal(new[] { false }, raised);
    }

    // G2: joining without a named lobby takes the first public one in the list.
    [Fact]
    public void FirstAvailableLobby_IsTheFirstPublicLobby()
    {
        var lobbyService = (LobbyService)RuntimeHelpers.GetUninitializedObject(typeof(LobbyService));
        var firstPublic = Lobby(ELobbyVisibility.Public, 3);
        lobbyService.Lobbies = new ObservableCollection<LobbyItemModel>
        {
            Lobby(ELobbyVisibility.Private, 1),
            Lobby(ELobbyVisibility.Friends, 2),
            firstPublic,
            Lobby(ELobbyVisibility.Public, 4)
        };

        Assert.Same(firstPublic, lobbyService.FirstAvailableLobby);
    }

    private static LobbyItemModel Lobby(ELobbyVisibility visibility, int name) =>
        new() { LobbyName = name, LobbySettings = new LobbySettings { LobbyVisibility = visibility } };

    private static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(target, value);
}

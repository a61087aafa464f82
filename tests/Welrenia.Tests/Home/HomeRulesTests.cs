using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Runtime.CompilerServices;
using RalvoZa.Controllers.Lobby.Lobby;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Tests.Services;
using Xunit;

namespace Welrenia.Tests.Home;

[Collection(nameof(LoginServiceCollection))]
public class HomeRulesTests
{
    // A user who is not grouped with others and not a friend is listed by connection status.
    [Theory]
    [InlineData(EUserConnectionStatus.Online, (int)EUserCategory.Online)]
    [InlineData(EUserConnectionStatus.Offline, (int)EUserCategory.Offline)]
    [InlineData(EUserConnectionStatus.None, (int)EUserCategory.None)]
    public void UserCategory_FollowsConnectionStatus(EUserConnectionStatus status, int expected)
    {
        var user = new UserItemModel { UserConnectionStatus = status };

        Assert.Equal((EUserCategory)expected, user.UserCategory);
    }

    // Being grouped with at least one other player wins over the connection status; a group
    // of one does not count. IsGrouped's setter looks the group up through the WPF application's
    // container, so only its backing field is set directly.
    [Fact]
    public void UserCategory_GroupedWithOthersWinsOverStatus()
    {
        var user = new UserItemModel { UserConnectionStatus = EUserConnectionStatus.Online, GroupCount = 1 };
        typeof(UserItemModel).GetField("_isGrouped", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(user, (bool?)true);
        Assert.Equal(EUserCategory.Online, user.UserCategory);

        user.GroupCount = 2;
        Assert.Equal(EUserCategory.Grouped, user.UserCategory);
    }

    // The "Last online" text names only the largest elapsed unit; a few seconds is "just now".
    [Fact]
    public void LastOnline_NamesTheLargestUnit()
    {
        Assert.Equal("1y ago", TimeSpan.FromDays(400).PeriodOfTimeOutput());
        Assert.Equal("1mo ago", TimeSpan.FromDays(45).PeriodOfTimeOutput());
        Assert.Equal("3h ago", new TimeSpan(3, 20, 0).PeriodOfTimeOutput());
        Assert.Equal("just now", TimeSpan.FromSeconds(4).PeriodOfTimeOutput());
    }

    // The editable name must start upper-case and hold 3-18 letters.
    [Theory]
    [InlineData("Abc", true)]
    [InlineData("Ab", false)]
    [InlineData("Abcdefghijklmnopqrs", false)]
    public void EditableName_AcceptsOnlyTheNamePattern(string name, bool valid)
    {
        var loginService = (LoginService)RuntimeHelpers.GetUninitializedObject(typeof(LoginService));

        var exception = Record.Exception(() => { loginService.EditableName = name; });

        if (valid)
            Assert.Null(exception);
        else
            Assert.IsType<ValidationException>(exception);
    }

    // Joining without a named lobby takes the first public one in the list.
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

    // With nobody in a draft, no other player counts as a draft opponent.
    [Fact]
    public void DraftOpponent_NeedsADraft()
    {
        var host = new ServiceHost();
        host.LoginService.MyUser = new UserItemModel { UserId = Guid.NewGuid() };

        Assert.False(new UserItemModel { UserId = Guid.NewGuid() }.IsDraftOpponent);
    }

    private static LobbyItemModel Lobby(ELobbyVisibility visibility, int name) =>
        new() { LobbyName = name, LobbySettings = new LobbySettings { LobbyVisibility = visibility } };
}

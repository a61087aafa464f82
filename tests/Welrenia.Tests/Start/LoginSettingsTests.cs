using Welrenia.Avalon.Client.Services;
using Xunit;

namespace Welrenia.Tests.Start;

public class LoginSettingsTests
{
    /// <summary>
    /// Loading quicklogin.json fills DiscordUsers first and then sets the selection to a separate
    /// instance; a refreshed login also sets a new instance. The saved-logins list must be able to
    /// select it, with its newer tokens.
    /// </summary>
    [Fact]
    public void Selection_IsTheListsEntryWithTheSameId()
    {
        var settings = new LoginSettings();
        settings.DiscordUsers.Add(new DiscordUserItemModel { Id = "1" });
        settings.DiscordUsers.Add(new DiscordUserItemModel { Id = "2", RefreshToken = "old" });

        settings.SelectedDiscordUser = new DiscordUserItemModel { Id = "2", RefreshToken = "new" };

        Assert.Equal(2, settings.DiscordUsers.Count);
        Assert.Same(settings.DiscordUsers[1], settings.SelectedDiscordUser);
        Assert.Equal("new", settings.DiscordUsers[1].RefreshToken);
    }
}

using Welrenia.Avalon.Client.Services;
using Xunit;

namespace Welrenia.Tests.Services;

public class GameServiceTests
{
    [Fact]
    public void StartGame_WithoutAConfiguredExecutable_LaunchesNothing()
    {
        var game = new GameService();

        game.StartGame();

        Assert.False(game.IsGameExecutableFound);
        Assert.False(game.IsStartingGame);
        Assert.False(game.IsGameOpen);
        Assert.Null(GameService.Process);
    }
}

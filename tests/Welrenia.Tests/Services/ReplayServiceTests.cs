using Welrenia.Avalon.Client;
using Welrenia.Avalon.Client.Services;
using Xunit;

namespace Welrenia.Tests.Services;

[Collection(nameof(LoginServiceCollection))]
public class ReplayServiceTests
{
    private readonly ServiceHost _host = new();

    [Fact]
    public async Task PlayerEvents_RecordTheReplayPositionAndPlayState()
    {
        var replay = new ReplayService(_host.SubscriptionService, _host.LoginService, _host.ChatService);

        // A "playing" action sets IsPlaying and takes the match and time from the same message.
        await replay.OnPlayerEventMessage(new PlyrEventMessage { Type = "plyr-event", Action = "playing", MatchId = 7, NewTime = 12.5 });

        Assert.True(replay.IsPlaying);
        Assert.Equal(7, replay.CurrentMatchId);
        Assert.Equal(12.5, replay.CurrentTime);

        // The pause message carries no MatchId or NewTime, and only the play state is asserted to
        // change.
        await replay.OnPlayerEventMessage(new PlyrEventMessage { Type = "plyr-event", Action = "pause" });

        Assert.False(replay.IsPlaying);
    }
}

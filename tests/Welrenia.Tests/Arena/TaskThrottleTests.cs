using Welrenia.Avalon.Client.View.Arena;
using Xunit;

namespace Welrenia.Tests.Arena;

/// <summary>
/// The observer list refresh (2 s) and the ready check's account refresh (30 s) go through
/// TaskThrottle: a repeat inside the window is dropped, not queued.
/// </summary>
public class TaskThrottleTests
{
    [Fact]
    public async Task RepeatInsideWindow_IsDropped_WhileAnotherActionRuns()
    {
        var refreshes = 0;
        var shares = 0;
        Func<Task> refresh = () => { refreshes++; return Task.CompletedTask; };
        Func<Task> share = () => { shares++; return Task.CompletedTask; };

        await TaskThrottle.Throttle(refresh, TimeSpan.FromSeconds(30));
        await TaskThrottle.Throttle(share, TimeSpan.FromSeconds(30));
        await TaskThrottle.Throttle(refresh, TimeSpan.FromSeconds(30));

        Assert.Equal(1, refreshes);
        Assert.Equal(1, shares);
    }

    [Fact]
    public async Task RepeatAfterWindow_RunsAgain()
    {
        var runs = 0;
        Func<Task> refresh = () => { runs++; return Task.CompletedTask; };

        await TaskThrottle.Throttle(refresh, TimeSpan.FromMilliseconds(50));
        await Task.Delay(150);
        await TaskThrottle.Throttle(refresh, TimeSpan.FromMilliseconds(50));

        Assert.Equal(2, runs);
    }
}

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
    public async Task RepeatInsideWindow_IsDropped()
    {
        var key = Guid.NewGuid().ToString();
        var runs = 0;

        await TaskThrottle.Throttle(() => { runs++; return Task.CompletedTask; }, TimeSpan.FromSeconds(2), key);
        await TaskThrottle.Throttle(() => { runs++; return Task.CompletedTask; }, TimeSpan.FromSeconds(2), key);

        Assert.Equal(1, runs);
    }

    [Fact]
    public async Task RepeatAfterWindow_RunsAgain()
    {
        var key = Guid.NewGuid().ToString();
        var runs = 0;

        await TaskThrottle.Throttle(() => { runs++; return Task.CompletedTask; }, TimeSpan.FromMilliseconds(50), key);
        await Task.Delay(150);
        await TaskThrottle.Throttle(() => { runs++; return Task.CompletedTask; }, TimeSpan.FromMilliseconds(50), key);

        Assert.Equal(2, runs);
    }

    [Fact]
    public async Task DroppedCallWithResult_ReturnsNull()
    {
        var key = Guid.NewGuid().ToString();

        var first = await TaskThrottle.Throttle(() => Task.FromResult<object>("done"), TimeSpan.FromSeconds(2), key);
        var second = await TaskThrottle.Throttle(() => Task.FromResult<object>("done"), TimeSpan.FromSeconds(2), key);

        Assert.Equal("done", first);
        Assert.Null(second);
    }
}

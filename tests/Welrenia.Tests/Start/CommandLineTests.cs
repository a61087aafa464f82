using Welrenia.Avalon.Client;
using Xunit;

namespace Welrenia.Tests.Start;

public class CommandLineTests
{
    [Fact]
    public void AutoLoginAndIndex_AreRead()
    {
        var options = CommandLineManager.ParseCommandLine(new[] { "-autologin", "-index=2" });

        Assert.True(options.IsAutoLogin);
        Assert.Equal(2, options.SelectedLoginIndex);
        // Switches that are not given keep their defaults: zero launches and no splash.
        Assert.Equal(0, options.LaunchAmount);
        Assert.False(options.IsShowingSplash);
    }

    [Fact]
    public void UnknownSwitch_AndBadNumber_AreIgnored()
    {
        // An unknown switch and an unparsable index are skipped, and parsing still reads the later
        // -launch.
        var options = CommandLineManager.ParseCommandLine(new[] { "--squirrel-firstrun", "-index=x", "-launch=3" });

        Assert.False(options.IsAutoLogin);
        Assert.Equal(0, options.SelectedLoginIndex);
        Assert.Equal(3, options.LaunchAmount);
    }
}

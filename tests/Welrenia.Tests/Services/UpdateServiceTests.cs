using Welrenia.Avalon.Client.Services;
using Xunit;

namespace Welrenia.Tests.Services;

public class UpdateServiceTests
{
    [Fact]
    public void UpdateMessage_ReadsCheckingUntilProgress_ThenDownloadPercent()
    {
        var update = new UpdateService(null, null) { IsCheckingForUpdates = true };
        Assert.Equal("Checking for Updates...", update.UpdateMessage);

        update.Progress = 42;
        Assert.Equal("Downloading Updates... 42%", update.UpdateMessage);

        update.IsCheckingForUpdates = false;
        Assert.Equal(string.Empty, update.UpdateMessage);
    }
}

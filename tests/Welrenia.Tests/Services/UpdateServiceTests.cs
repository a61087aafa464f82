using System.ComponentModel;
using Welrenia.Avalon.Client.Services;
using Xunit;

namespace Welrenia.Tests.Services;

public class UpdateServiceTests
{
    [Fact]
    public void UpdateMessage_ReadsCheckingUntilProgress_ThenDownloadPercent_AndTellsBindings()
    {
        // Null dependencies are enough here because only the message properties are used.
        var update = new UpdateService(null, null) { IsCheckingForUpdates = true };
        var changed = new List<string>();
        ((INotifyPropertyChanged)update).PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        Assert.Equal("Checking for Updates...", update.UpdateMessage);

        // Progress switches the text from checking to a percentage, and a change must be raised
        // for UpdateMessage so bindings refresh.
        update.Progress = 42;
        Assert.Equal("Downloading Updates... 42%", update.UpdateMessage);
        Assert.Contains(nameof(UpdateService.UpdateMessage), changed);

        update.IsCheckingForUpdates = false;
        // Once checking ends the message is empty, even though Progress still holds 42.
        Assert.Equal(string.Empty, update.UpdateMessage);
    }
}

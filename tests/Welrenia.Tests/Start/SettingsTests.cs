using Welrenia.Avalon.Client.Config;
using Xunit;

namespace Welrenia.Tests.Start;

/// <summary>
/// ConfigManager's JSON settings name WPF types (the ignore list holds CollectionViewSource,
/// RuntimeSettings holds Points), so these run only where the Windows Desktop runtime is.
/// </summary>
public sealed class WindowsFactAttribute : FactAttribute
{
    public WindowsFactAttribute()
    {
        if (!OperatingSystem.IsWindows())
            Skip = "ConfigManager needs the Windows Desktop runtime (WPF).";
    }
}

public class SettingsTests
{
    /// <summary>
    /// RuntimeSettings under a file name of its own, so the user's runtime.json is not touched.
    /// </summary>
    private class TestRuntimeSettings : RuntimeSettings, ISettingsFile
    {
        public static readonly string TestFileName = $"test-runtime-{Guid.NewGuid():N}.json";

        [Newtonsoft.Json.JsonIgnore]
        public new string FileName => TestFileName;
    }

    [WindowsFact]
    public void MissingFile_GivesDefaults()
    {
        var settings = ConfigManager.Instance.LoadSettings(new TestRuntimeSettings());

        Assert.NotNull(settings);
        Assert.False(settings.IsTestMode);
        Assert.True(settings.RuntimeOverlaySettings.IsObserverViewVisible);
    }

    [WindowsFact]
    public void SavedRuntimeSettings_LoadBack()
    {
        var path = Path.Combine(ConfigManager.Instance.AppDataFolder, "Welrenia/AvalonClient/", TestRuntimeSettings.TestFileName);
        try
        {
            var saved = new TestRuntimeSettings { IsTestMode = true };
            saved.RuntimeOverlaySettings.IsObserverViewVisible = false;
            saved.SaveSettings();

            var loaded = ConfigManager.Instance.LoadSettings(new TestRuntimeSettings());

            Assert.True(loaded.IsTestMode);
            Assert.False(loaded.RuntimeOverlaySettings.IsObserverViewVisible);
        }
        finally
        {
            File.Delete(path);
        }
    }
}

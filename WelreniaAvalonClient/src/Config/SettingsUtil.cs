/*
 * Extension method that lets any settings file save itself through the shared ConfigManager
 * instance.
 */
namespace Welrenia.Avalon.Client.Config;

public static class SettingsUtil
{
    /// <summary>
    /// Save 
    /// </summary>
    public static void SaveSettings(this ISettingsFile file)
    {
        ConfigManager.Instance.SaveSettings(file);
    }
}

using Welrenia.Avalon.Client.Config;

namespace Welrenia.Avalon.Client.Services
{
    /// <summary>
    /// Owns runtime.json: App saves it on exit, and this service, registered first, loads it into
    /// ConfigManager.Instance.RuntimeSettings before the other services and views read it. It is
    /// loaded on construction, because App builds every service (and ApplicationCommands, which
    /// keeps the settings object) before any of them is initialized.
    /// </summary>
    public class RuntimeService : SubService
    {
        public RuntimeService()
        {
            // A missing or unreadable file gives the defaults.
            ConfigManager.Instance.RuntimeSettings =
                ConfigManager.Instance.LoadSettings(ConfigManager.Instance.RuntimeSettings);
        }

        public override void Login()
        {
        }

        public override void Logout()
        {
        }

        public override void OnGameStart()
        {
        }
    }
}

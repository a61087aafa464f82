using System;
using System.ComponentModel;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Communication.Annotations;
using RalvoZa.Controllers.Game.Game;
using log4net;
using Prism.Commands;
using ServiceStack;

namespace Welrenia.Avalon.Client.View.Settings;

/// <summary>
/// View model of the settings screen. It loads the user's server-side settings into
/// LoginService.UserSettings and saves them back; the account tab works through the game login
/// settings.
/// </summary>
public class SettingsViewModel : INotifyPropertyChanged
{
    private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private bool _isLinkAccountDropDownOpen;
    private DelegateCommand _refreshSettingsCommand;
    private DelegateCommand _saveSettingsCommand;
    private int _settingsSelectedIndex;
    private SettingsView _view;

    public SettingsViewModel(LoginService loginService, GameService gameService)
    {
        LoginService = loginService;
        GameService = gameService;
        CurrentSettingsViewModel = this;
    }

    /// <summary>
    /// The instance the settings view uses, for callers outside it that save a changed setting.
    /// </summary>
    public static SettingsViewModel CurrentSettingsViewModel { get; private set; }

    public GameService GameService { get; }

    public bool IsLinkAccountDropDownOpen
    {
        get => _isLinkAccountDropDownOpen;
        set
        {
            if (value == _isLinkAccountDropDownOpen) return;
            _isLinkAccountDropDownOpen = value;
            OnPropertyChanged();
        }
    }

    public LoginService LoginService { get; }

    public DelegateCommand RefreshSettingsCommand => _refreshSettingsCommand ??= new DelegateCommand(async () => await CmdRefreshSettings());

    public DelegateCommand SaveSettingsCommand => _saveSettingsCommand ??= new DelegateCommand(async () => await CmdSaveSettings());

    public int SettingsSelectedIndex
    {
        get => _settingsSelectedIndex;
        set
        {
            if (value == _settingsSelectedIndex) return;
            _settingsSelectedIndex = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Each login builds a new main window and with it a new settings view, so setting the view
    /// loads that login's settings.
    /// </summary>
    public SettingsView View
    {
        get => _view;
        set
        {
            if (Equals(value, _view)) return;
            _view = value;
            OnPropertyChanged();
            if (value != null)
                CmdRefreshSettings().ConfigureAwait(false);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Reads the user's settings from the server. A failed request keeps the current ones.
    /// </summary>
    public async Task CmdRefreshSettings()
    {
        try
        {
            using HttpClient client = LoginService.GetDefaultAuthClient();
            var response = await HttpUtil.Request<GetUserSettingsResponse>(client, new GetUserSettings());
            if (response is { Success: true, UserSettings: not null })
                LoginService.UserSettings = response.UserSettings.ConvertTo<ApiUserSettingsItemModel>();
        }
        catch (Exception e)
        {
            _log?.Warn(e);
        }
    }

    /// <summary>
    /// Sends the current LoginService.UserSettings to the server.
    /// </summary>
    public async Task CmdSaveSettings()
    {
        try
        {
            var userSettings = LoginService.UserSettings;
            if (userSettings == null)
                return;
            using HttpClient client = LoginService.GetDefaultAuthClient();
            var response = await HttpUtil.Request<UpdateUserSettingsResponse>(client, new UpdateUserSettings
            {
                UserSettings = userSettings.ConvertTo<UserSettings>()
            });
            if (response?.Success != true)
                _log?.Warn("User settings were not saved.");
        }
        catch (Exception e)
        {
            _log?.Warn(e);
        }
    }

    public void OnVisible()
    {
        CmdRefreshSettings().ConfigureAwait(false);
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

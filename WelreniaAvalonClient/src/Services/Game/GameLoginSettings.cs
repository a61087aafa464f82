/*
 * Holds the game-login state that a WPF view binds to: the game executable path, the linked
 * accounts and current selection, and flags for an authentication in progress. The commands are
 * built on first read and forward to async Cmd methods. Those methods send a request through an
 * auth HttpClient from LoginService and, when it succeeds, call CmdRefreshAccountsCommand. That
 * refresh reloads guilds and accounts from the server on the UI dispatcher, stores them on
 * LoginService.Instance, and then restores or picks the selections. The hand-written setters
 * notify only when the value actually changes, and SelectedLogin also clears the chosen character
 * login when the account changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using ServiceStack;
using Microsoft.AspNetCore.SignalR.Client;
using Prism.Commands;
using Unity;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Welrenia.Avalon.Communication.DataObject;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Client.Services.Game;

/// <summary>
/// Saved as gamelogin.json, of which only GamePath is written; the account selection comes from
/// the server at each login.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class GameLoginSettings : INotifyPropertyChanged, ISettingsFile
{
    private ObservableCollection<LoginAccountItemModel> _accounts = new ObservableCollection<LoginAccountItemModel>();
    /// <summary>
    /// This is a plain auto-property, so assigning a new instance raises no PropertyChanged.
    /// </summary>
    [JsonIgnore]
    public LoginAccountItemModel DefaultCreateAccount { get; set; } = new LoginAccountItemModel();
    
    private DelegateCommand<object> _addAccountCommand;
    private DelegateCommand<object> _disconnectAccountCommand;

    /// <summary>
    /// The command is cached in its field, so every binding shares one instance. The delegate
    /// awaits CmdAddAccountCommand but throws away its bool result.
    /// </summary>
    public DelegateCommand<object> AddAccountCommand => _addAccountCommand ??= new DelegateCommand<object>(async delegate(object o) { await CmdAddAccountCommand(o); });

    [JsonIgnore]
    public DelegateCommand<object> DisconnectAccountCommand =>
        _disconnectAccountCommand ??= new DelegateCommand<object>(async delegate (object o) { await CmdDisconnectAccountCommand(o); });


    private DelegateCommand _browseGamePathCommand;

    /// <summary>
    /// Lets the user pick the game executable. Cancelling keeps the current path.
    /// </summary>
    [JsonIgnore]
    public DelegateCommand BrowseGamePathCommand => _browseGamePathCommand ??= new DelegateCommand(() =>
    {
        // The dialog is seeded with the current path, or an empty string when none is set.
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Title = "Game executable",
            Filter = "Game executable (*.exe;*.dll)|*.exe;*.dll",
            FileName = GamePath ?? string.Empty
        };
        // ShowDialog returns a nullable bool, so both false and null count as no choice.
        if (dialog.ShowDialog() == true)
            GamePath = dialog.FileName;
    });

    [JsonIgnore]
    public string FileName => "gamelogin.json";

    private string _gamePath;

    /// <summary>
    /// Full path of the game executable that GameService launches. Unset until the user picks it.
    /// </summary>
    [JsonProperty]
    public string GamePath
    {
        get => _gamePath;
        set
        {
            // Picking the file that is already set raises no notification.
            if (value == _gamePath)
                return;
            _gamePath = value;
            OnPropertyChanged();
        }
    }

    private bool _authenticating = false;

    [JsonIgnore]
    public bool IsAuthenticating
    {
        get => _authenticating;
        set
        {
            if (value == _authenticating)
                return;
            // Starting an attempt clears both result flags so an earlier result is not shown. For
            // example, a failed attempt leaves IsAuthFailed true, and a retry resets it before the
            // new request. Setting the value back to false leaves the flags as the attempt set
            // them.
            if (value)
            {
                IsAuthFailed = false;
                IsAuthSuccess = false;
            }
                
            _authenticating = value;
            OnPropertyChanged();
        }
    }
    private bool _isAuthFailed = false;

    [JsonIgnore]
    public bool IsAuthFailed
    {
        get => _isAuthFailed;
        set
        {
            if (value == _isAuthFailed)
                return;
            _isAuthFailed = value;
            OnPropertyChanged();
        }
    }

    private bool _isAuthSuccess = false;

    [JsonIgnore]
    public bool IsAuthSuccess
    {
        get => _isAuthSuccess;
        set
        {
            if (value == _isAuthSuccess)
                return;
            _isAuthSuccess = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This value is computed, so the SelectedLogin setter raises its change notification.
    /// </summary>
    [JsonIgnore]
    public bool IsLoginSelected => SelectedLogin != null;

    /// <summary>
    /// Backing field for IsLoginSettingsOpen.
    /// </summary>
    private bool _isConnectSettingsOpen = false;
    [JsonIgnore]
    public bool IsLoginSettingsOpen
    {
        get => _isConnectSettingsOpen;
        set
        {
            if (value == _isConnectSettingsOpen)
                return;
            _isConnectSettingsOpen = value;
            OnPropertyChanged();
        }
    }
    
    private DelegateCommand _refreshAccountsCommand;
    [JsonIgnore]
    public DelegateCommand RefreshAccountsCommand => _refreshAccountsCommand ??=
        new DelegateCommand(async () => await CmdRefreshAccountsCommand());
    
    private LoginAccountItemModel _selectedLogin;
    public LoginAccountItemModel SelectedLogin
    {
        get => _selectedLogin;
        set
        {
            // The static Equals handles null on either side, so selecting the same login again is
            // a no-op and leaves the character selection alone.
            if (Equals(value, _selectedLogin))
                return;

            // Clearing the selection to null keeps the character login. For example, if the
            // selected character belongs to account 5, picking account 7 clears it, while picking
            // an item with AccountId 5 keeps it. With no character selected, selectedAccountId is
            // null, so the clear also runs for any non-null new AccountId.
            if (value != null)
            {
                var selectedAccountId = LoginService.Instance.GameService.SelectedCharacterLogin?.AccountId;
                var newAccountId = value.AccountId;
                if(selectedAccountId != newAccountId)
                    LoginService.Instance.GameService.SetCharacterLogin(null);
            }
            
            // The character login is cleared before the new selection is stored and announced.
            _selectedLogin = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsLoginSelected));
        }
    }
    private DelegateCommand<object> _setDefaultAvalonAccount;
    public DelegateCommand<object> SetDefaultAvalonAccount => _setDefaultAvalonAccount ??= new DelegateCommand<object>(async delegate(object o) { await CmdSetDefaultAvalonAccount(o); });
    
    private DelegateCommand<object> _setDefaultAvalonGuildCommand;
    public DelegateCommand<object> SetDefaultAvalonGuildCommand => _setDefaultAvalonGuildCommand ??= new DelegateCommand<object>(async delegate(object o) { await CmdSetDefaultAvalonGuildCommand(o); });

    private string _statusMessage;
    public string StatusMessage
    {
        get => _statusMessage;
        set
        {
            if (value == _statusMessage)
                return;
            _statusMessage = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    
    /// <summary>
    /// Arguments that are not a GuildItemModel are ignored. The client is disposed when the method
    /// ends, and any failed or null response does nothing, with no status shown.
    /// </summary>
    public async Task CmdSetDefaultAvalonGuildCommand(object obj)
    {
        if (obj is GuildItemModel guild)
        {
            LoginService loginService = App.UnityContainer.Resolve<LoginService>();
            using var loginLoginClient = loginService.GetDefaultAuthClient();
            var resp = await HttpUtil.Request<SetGuildDefaultResponse>(loginLoginClient, new SetGuildDefault()
            {
                GuildId = guild.GuildID
            });
            if (resp is {Success: true})
                await CmdRefreshAccountsCommand();
        }
    }

    /// <summary>
    /// Returns true only when the server confirms the link. If the clone is already in
    /// LoginService.Instance.Accounts, no request is sent and the method returns false with neither
    /// result flag set.
    /// </summary>
    public async Task<bool> CmdAddAccountCommand(object obj)
    {
        bool success = false;
        if (obj is LoginAccountItemModel account)
        {

            IsAuthenticating = true;
            try
            {
                LoginService loginService = App.UnityContainer.Resolve<LoginService>();
                var acc = account.Clone();
                if (!LoginService.Instance.Accounts.Contains(acc))
                {
                    using (var loginLoginClient = loginService.GetDefaultAuthClient())
                    {
                        var loginResp = await HttpUtil.Request<LinkAccountResponse>(loginLoginClient, new LinkAccount()
                        {
                            AccountName = account.Username,
                            Password = account.Password
                        });

                        // A null response counts as a failure, the same as Success false.
                        if (loginResp?.Success == true)
                        {
                            IsAuthSuccess = true;
                            await CmdRefreshAccountsCommand();
                            success = true;
                        }
                        else
                        {
                            IsAuthFailed = true;
                        }

                        // Returning here disposes the client first, and then the finally block
                        // resets IsAuthenticating.
                        return success;
                    }
                }
            }
            finally
            {
                // The finally block resets the flag even when the request throws, and the
                // exception still reaches the caller.
                IsAuthenticating = false;
            }
        }

        return success;
    }
    /// <summary>
    /// This request identifies the account by AccountName, while linking and unlinking use
    /// Username. Every exception is caught and discarded, so a failure gives no feedback.
    /// </summary>
    public async Task CmdSetDefaultAvalonAccount(object obj)
    {
        try
        {
            if (obj is LoginAccountItemModel account)
            {
                LoginService loginService = App.UnityContainer.Resolve<LoginService>();
                using (var loginLoginClient = loginService.GetDefaultAuthClient())
                {
                    var resp = await HttpUtil.Request<SetLinkedAccountDefaultResponse>(loginLoginClient, new SetLinkedAccountDefault()
                    {
                        AccountName = account.AccountName
                    });
                    if(resp is {Success: true})
                        await CmdRefreshAccountsCommand();
                }
            }
        }
        catch (Exception) { }
    }
    /// <summary>
    /// The unlink request runs only inside AffirmAction, after the user confirms the dialog. Its
    /// response is not checked, and the refresh follows whatever the result.
    /// </summary>
    public async Task CmdDisconnectAccountCommand(object obj)
    {
        if (obj is LoginAccountItemModel account)
        {
            try
            {
                var login = App.UnityContainer.Resolve<LoginService>();
                await ApplicationCommands.OpenDialog(new DialogMessageItemModel()
                {
                    FontSize = 24,
                    Header = "Disconnect Account",
                    Message = $"Are you sure you wish to disconnect this account '{account.Username}'?\nRemoving the Link will purge all Avalon associated data.",
                    AffirmAction = async () =>
                    {
                        using (HttpClient loginLoginClient = login.GetDefaultAuthClient())
                        {
                            await HttpUtil.Request<UnlinkAccountResponse>(loginLoginClient, new UnlinkAccount()
                            {
                                AccountName = account.Username
                            });

                            await CmdRefreshAccountsCommand();
                        }
                    }
                }, false);
            }
            catch (Exception e) { }
        }
    }


    /// <summary>
    /// The async lambda passed to Dispatcher.Invoke returns a Task that is awaited, so the whole
    /// reload, including the code after its inner awaits, finishes before this method returns.
    /// </summary>
    public async Task CmdRefreshAccountsCommand(bool select = true)
    {
        try
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                //Store current selections
                var previousGuild = LoginService.Instance.SelectedGuild;
                // The selection is read through LoginService.Instance.GameLoginSettings, not
                // through this object.
                var previousLogin = LoginService.Instance.GameLoginSettings.SelectedLogin;
                // The character login is captured before the reload because assigning
                // SelectedLogin can clear it.
                var characterLogin = LoginService.Instance.GameService?.SelectedCharacterLogin;
                
                //GET Data from Server
                using (var loginLoginClient = LoginService.Instance.GetDefaultAuthClient())
                {
                    var loginResp = await HttpUtil.Request<ListLinkedAccountsResponse>(loginLoginClient, new ListLinkedAccounts());

                    // A null response or null guild list leaves an empty list, so the assignments
                    // below still run.
                    List<GuildItemModel> guilds = loginResp?.Guilds?.ConvertTo<List<GuildItemModel>>();
                    if (guilds == null)
                        guilds = new List<GuildItemModel>();
                    var loginAccounts = Welrenia.Avalon.Client.ItemModel.LoginAccountItemModel.GetLoginAccountItemModels(loginResp);

                    //Apply Guilds and Accounts to Model
                    LoginService.Instance.Guilds = new ObservableCollection<GuildItemModel>((guilds?.OrderBy(o => o.Name))?.ToList() ?? new List<GuildItemModel>());
                    // Guilds are sorted by Name and accounts by Alias. recentAccount is the
                    // account whose character logins hold the latest LastPlayed, with a missing
                    // date counted as 0. For example, if account A's newest character has 100
                    // ticks and account B's has 250, B is chosen. With no character logins at all,
                    // the result is null.
                    LoginService.Instance.Accounts = new ObservableCollection<LoginAccountItemModel>(loginAccounts?.OrderBy(o => o.Alias)?.ToList() ?? new List<Welrenia.Avalon.Client.ItemModel.LoginAccountItemModel>());
                    //Try to determine the one with most recent activity
                    var recentAccount = loginAccounts?
                        .Where(o => o?.CharacterLogins?.Count > 0)
                        .MaxBy(o => o?.CharacterLogins?.Max(itemModel => itemModel?.GameCharacter?.LastPlayed?.Ticks ?? 0) ?? null);

                    //Select the last known selected guild
                    LoginService.Instance.SelectedGuild = previousGuild == null ? guilds?.FirstOrDefault(o => o.IsDefault) : guilds?.FirstOrDefault(o => o.GuildID == previousGuild.GuildID);
                    // The guild was chosen just above: the server's default when none was selected
                    // before, otherwise the guild with the same GuildID, or null if that guild is
                    // gone.
                    if (select)
                    {
                        // recentAccount may be null, which clears the selection.
                        LoginService.Instance.GameLoginSettings.SelectedLogin = recentAccount;
                    }
                    else
                    {
                        // The reloaded accounts are new objects, so the earlier login is found
                        // again by AccountName. If it has disappeared, the selection becomes null.
                        if (previousLogin != null)
                            LoginService.Instance.GameLoginSettings.SelectedLogin = LoginService.Instance.Accounts.FirstOrDefault(o =>
                                o.AccountName == previousLogin.AccountName);

                        // The captured character login is put back only when an account was
                        // selected again.
                        if(characterLogin != null && LoginService.Instance.GameLoginSettings.SelectedLogin != null)
                            LoginService.Instance.GameService.SelectedCharacterLogin = characterLogin;
                    }

                }
            });
        }
        catch (Exception e) { }
    }

    /// <summary>
    /// CallerMemberName supplies the calling property's name, and an explicit name is passed only
    /// for IsLoginSelected.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

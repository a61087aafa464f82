/*
 * View model behind the home splash menu. Each button binds to a lazily created DelegateCommand
 * whose delegate awaits a matching Cmd method. Most of those methods forward to the shared
 * ApplicationCommands, or to commands on the current main control view model reached through a
 * static accessor. Character login and lobby creation act only when the login service reports play
 * as visible, and they first expand the play button through GameService state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home.Flyout;

namespace Welrenia.Avalon.Client.View.Home;

/// <summary>
///     Functionality and context around the splash menu on the home page.
/// </summary>
public class HomeSplashViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Command caches, each filled on the first read of its property and reused afterwards.
    /// </summary>
    private DelegateCommand m_characterLoginCommand;
    private DelegateCommand m_createLobbyCommand;
    private DelegateCommand m_linkAccountCommand;
    private DelegateCommand m_openWelreniaWebsiteCommand;
    private DelegateCommand m_openLobbyCommand;
    private DelegateCommand m_openObserverCommand;
    private DelegateCommand m_openOverlayCommand;
    private DelegateCommand m_openPatchNotesCommand;
    private DelegateCommand m_openScoreboardsCommand;
    private DelegateCommand m_openStatisticsCommand;

    public HomeSplashViewModel(LoginService loginService, GameService gameService,
        ApplicationCommands applicationCommands)
    {
        LoginService = loginService;
        GameService = gameService;
        ApplicationCommands = applicationCommands;
    }

    public ApplicationCommands ApplicationCommands { get; }

    /// <summary>
    /// Every read after the first returns the same instance, so bindings and code share one
    /// command. The lambda is async void, so exceptions from the awaited method are not returned to
    /// whoever called Execute.
    /// </summary>
    public DelegateCommand CharacterLoginCommand =>
        m_characterLoginCommand ?? (m_characterLoginCommand = new DelegateCommand(async () =>
        {
            await CmdCharacterLoginCommand();
        }));

    public DelegateCommand CreateLobbyCommand =>
        m_createLobbyCommand ?? (m_createLobbyCommand = new DelegateCommand(async () =>
        {
            await CmdCreateLobbyCommand();
        }));

    public GameService GameService { get; }

    public DelegateCommand LinkAccountCommand =>
        m_linkAccountCommand ?? (m_linkAccountCommand = new DelegateCommand(async () =>
        {
            await CmdLinkAccountCommand();
        }));

    public LoginService LoginService { get; }


    public DelegateCommand OpenWelreniaWebsiteCommand =>
        m_openWelreniaWebsiteCommand ?? (m_openWelreniaWebsiteCommand = new DelegateCommand(async () =>
        {
            await CmdOpenWelreniaWebsiteCommand();
        }));

    public DelegateCommand OpenLobbyCommand =>
        m_openLobbyCommand ?? (m_openLobbyCommand = new DelegateCommand(async () =>
        {
            await CmdOpenLobbyCommand();
        }));

    public DelegateCommand OpenObserverCommand =>
        m_openObserverCommand ?? (m_openObserverCommand = new DelegateCommand(async () =>
        {
            await CmdOpenObserverCommand();
        }));

    public DelegateCommand OpenOverlayCommand =>
        m_openOverlayCommand ?? (m_openOverlayCommand = new DelegateCommand(async () =>
        {
            await CmdOpenOverlayCommand();
        }));

    public DelegateCommand OpenPatchNotesCommand =>
        m_openPatchNotesCommand ?? (m_openPatchNotesCommand = new DelegateCommand(async () =>
        {
            await CmdOpenPatchNotesCommand();
        }));

    public DelegateCommand OpenScoreboardsCommand =>
        m_openScoreboardsCommand ?? (m_openScoreboardsCommand = new DelegateCommand(async () =>
        {
            await CmdOpenScoreboardsCommand();
        }));

    public DelegateCommand OpenStatisticsCommand =>
        m_openStatisticsCommand ?? (m_openStatisticsCommand = new DelegateCommand(async () =>
        {
            await CmdOpenStatisticsCommand();
        }));

    public event PropertyChangedEventHandler PropertyChanged;


    /// <summary>
    /// When play is visible, this expands the play button, switches the current main control's play
    /// flyout to the Setup tab and opens its character popup. The macro and equipment views are
    /// closed in every case.
    /// </summary>
    public async Task CmdCharacterLoginCommand()
    {
        if (LoginService.IsPlayVisible)
        {
            GameService.IsPlayButtonExpanded = true;

            // Switch to the Setup tab
            GetMainControlModel().View.PlayFlyoutView.Model.SelectedListIndex = EPlayFlyoutSelectedIndex.Setup;
            // -open character select popup
            GetMainControlModel().View.PlayFlyoutView.Model.IsCharacterSelectOpen = true;
        }
        GameService.IsMacroViewOpen = false;
        GameService.IsEquipmentViewOpen = false;
    }

    public async Task CmdCreateLobbyCommand()
    {
        if (LoginService.IsPlayVisible)
        {
            GameService.IsPlayButtonExpanded = true;
            // The play button is expanded before the shared create-lobby command runs and is
            // awaited.
            await ApplicationCommands.CmdCreateLobbyCommand();
        }
    }

    /// <summary>
    /// This method and the other forwarding Cmd methods contain no await, so they run synchronously
    /// and return already completed tasks.
    /// </summary>
    public async Task CmdOpenStatisticsCommand()
    {
        ApplicationCommands.JumpProfileBrowseCommand.Execute();
    }

    public async Task CmdOpenLobbyCommand()
    {
        ApplicationCommands.JumpToBrowseLobbiesCommand.Execute();
    }

    public async Task CmdOpenObserverCommand()
    {
        ApplicationCommands.JumpObserverBrowseCommand.Execute();
    }

    public async Task CmdOpenOverlayCommand()
    {
        ApplicationCommands.ToggleGameOverlayCommand.Execute();
    }

    public async Task CmdOpenWelreniaWebsiteCommand()
    {
        GetMainControlModel().OpenWelreniaWebsiteCommand.Execute();
    }

    public async Task CmdOpenPatchNotesCommand()
    {
        GetMainControlModel().OpenPatchNotesWebCommand.Execute();
    }

    /// <summary>
    /// This reads a static current instance that callers dereference without a check, so these
    /// commands need the main control view model to exist first.
    /// </summary>
    private static MainControlViewModel GetMainControlModel()
    {
        return MainControlViewModel.CurrentMainControlViewModel;
    }

    public async Task CmdOpenScoreboardsCommand()
    {
        GetMainControlModel().OpenWelreniaWebStatisticsCommand.Execute();
    }

    public async Task CmdLinkAccountCommand()
    {
        ApplicationCommands.OpenAccountManagementCommand.Execute();
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the default comparer finds the values equal. Otherwise
    /// it stores the value and raises PropertyChanged under the calling property's name.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}

/*
 * State behind the home user list: the bound HomeView, the visibility and rotation of the
 * pull-to-refresh ring, and the services and settings that bindings use. Setters raise
 * PropertyChanged only when the value really changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Commands;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Services;

namespace Welrenia.Avalon.Client.View.Home;

public class HomeUserListViewModel : INotifyPropertyChanged
{
    private readonly FriendSearchFilterOptions _friendSearchFilterOptions = new();
    private HomeView m_homeView;
    private bool m_isRefreshRingVisible;
    private long m_refreshRotation;

    public HomeUserListViewModel(LobbyService lobbyService, LoginService loginService)
    {
        LobbyService = lobbyService;
        LoginService = loginService;
    }

    /// <summary>
    /// This is read from ConfigManager on every access and is null while runtime settings are null.
    /// </summary>
    public FriendListFilteringOptions FriendListFilteringOptions =>
        ConfigManager.Instance.RuntimeSettings?.FriendListFilteringOptions;

    public HomeView HomeView
    {
        get => m_homeView;
        set
        {
            if (Equals(value, m_homeView)) return;
            m_homeView = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The view sets the rotation to twice the drag offset. An offset of 13 gives 26 and shows the
    /// border; an offset of 12 gives 24 and does not.
    /// </summary>
    public bool IsRefreshBorderVisible => RefreshRotation > 25;

    public bool IsRefreshRingVisible
    {
        get => m_isRefreshRingVisible;
        set
        {
            if (value == m_isRefreshRingVisible)
                return;

            m_isRefreshRingVisible = value;

            OnPropertyChanged();
        }
    }

    public LobbyService LobbyService { get; }

    public LoginService LoginService { get; }

    public MainControlViewModel MainControlViewModel => MainControlViewModel.CurrentMainControlViewModel;

    public long RefreshRotation
    {
        get => m_refreshRotation;
        set
        {
            if (value == m_refreshRotation)
                return;

            m_refreshRotation = value;
            OnPropertyChanged();
            // The derived flag is announced as well, because it has no setter of its own.
            OnPropertyChanged(nameof(IsRefreshBorderVisible));
        }
    }

    public HomeUserListView View { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

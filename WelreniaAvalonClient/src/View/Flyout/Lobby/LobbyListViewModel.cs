using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using log4net;
using Prism.Commands;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Client.View.Flyout.Lobby
{
    /// <summary>
    /// Backs the lobby browser. The lobbies themselves live in LobbyService; this view model keeps
    /// the list subscribed and fresh while the view is shown and joins a picked lobby.
    /// </summary>
    public class LobbyListViewModel : INotifyPropertyChanged
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private DelegateCommand<object> _refreshLobbiesCommand;

        public LobbyListViewModel(LobbyService lobbyService, LoginService loginService, ApplicationCommands applicationCommands)
        {
            // The static reference always points to the most recently constructed instance.
            CurrentLobbyFlyoutViewModel = this;
            LobbyService = lobbyService;
            LoginService = loginService;
            ApplicationCommands = applicationCommands;
        }

        public static LobbyListViewModel CurrentLobbyFlyoutViewModel { get; private set; }

        public ApplicationCommands ApplicationCommands { get; }

        public LobbyService LobbyService { get; }

        public LoginService LoginService { get; }

        public DelegateCommand<object> RefreshLobbiesCommand => _refreshLobbiesCommand ?? (_refreshLobbiesCommand = new DelegateCommand<object>(async (o) => { await CmdRefreshLobbiesCommand(o); }));

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reloads the whole lobby list from the server.
        /// </summary>
        public async Task CmdRefreshLobbiesCommand(object obj)
        {
            await LobbyService.RefreshLobbies(new List<Guid>());
        }

        public async Task CmdJoinLobbyCommand(LobbyItemModel lobby)
        {
            await LobbyService.CmdJoinLobbyCommand(lobby);
        }

        /// <summary>
        /// Reloads the list each time the view is shown. Called from the view's visibility
        /// handler, so failures are logged here. Lobby updates come through the LobbyList
        /// subscription that LobbyService holds for the whole session.
        /// </summary>
        public async void OnVisible()
        {
            try
            {
                await CmdRefreshLobbiesCommand(null);
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
        }

        /// <summary>
        /// Hiding the view keeps the session's LobbyList subscription, so nothing is sent.
        /// </summary>
        public void OnHidden()
        {
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

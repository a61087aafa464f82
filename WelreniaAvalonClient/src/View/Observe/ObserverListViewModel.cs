/*
 * Backs the observer list with the games the server offers and lets the user join one as an
 * observer. CmdRefreshObserversCommand fetches the full list and rebuilds ObserverGames on the UI
 * dispatcher, and HandleResponseFilter replaces the entries of one arena in place. OnVisible
 * refreshes and then subscribes to the server's observer-list view; OnHidden unsubscribes. Joining
 * sends the selected game's arena instance id, switches the app login to the account and character
 * the server reports, then starts the game and shows the game view. Both requests use an
 * authenticated client from LoginService.
 */
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Arena;
using Welrenia.Avalon.Client.View.Game;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using RalvoZa.Controllers.Group;
using log4net;
using Prism.Commands;
using ServiceStack;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Unity;

namespace Welrenia.Avalon.Client.View.Observe
{
   
    public class ObserverListViewModel : INotifyPropertyChanged
    {
        private readonly LoginService _loginService;

        /// <summary>
        /// Resolves the view model from the application's Unity container on each access.
        /// </summary>
        public static ObserverListViewModel CurrentObserverListViewModel =>
            App.UnityContainer.Resolve<ObserverListViewModel>();

        private bool _isJoiningGame;

        /// <summary>
        /// Set for the whole join request so a second join started before the first ends returns
        /// without sending another request.
        /// </summary>
        public bool IsJoiningGame
        {
            get => _isJoiningGame;
            set
            {
                if (value == _isJoiningGame) return;
                _isJoiningGame = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Created on first access; it can run only while a game is selected, and ObservesProperty
        /// re-evaluates that whenever SelectedObserverGame changes.
        /// </summary>
        public DelegateCommand<object> JoinObserverCommand => _joinObserverCommand ??= new DelegateCommand<object>(
                async (o) => { await CmdJoinObserverCommand(o); }, (o) => SelectedObserverGame != null)
            .ObservesProperty(() => SelectedObserverGame);

        public DelegateCommand RefreshObserversCommand => _refreshObserversCommand ??= new DelegateCommand(async () =>
        {
            // The refresh is passed to TaskThrottle.Throttle with a two-second span rather than
            // being called directly.
            await TaskThrottle.Throttle(async () => await CmdRefreshObserversCommand(), TimeSpan.FromSeconds(2.0));
            return;
        });

        private readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType
        );

        /// <summary>
        /// Bound list of games; fully rebuilt by CmdRefreshObserversCommand and patched per arena
        /// by HandleResponseFilter, always on the UI dispatcher.
        /// </summary>
        public ObservableCollection<ObserverGameItemModel> ObserverGames { get; set; } = new();

        private DelegateCommand<object> _joinObserverCommand;
        private DelegateCommand _refreshObserversCommand;
        private ObserverGameItemModel _selectedObserverGame;

        public ObserverGameItemModel SelectedObserverGame
        {
            get => _selectedObserverGame;
            set
            {
                if (object.Equals(value, _selectedObserverGame)) return;
                _selectedObserverGame = value;
                OnPropertyChanged();
            }
        }
        
        public ObserverListViewModel(LoginService loginService)
        {
            _loginService = loginService;
        }
        

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Does nothing unless the argument is an ObserverGameItemModel; failures are logged and
        /// not rethrown, and the finally block always clears IsJoiningGame.
        /// </summary>
        public async Task CmdJoinObserverCommand(object obj)
        {
            if (IsJoiningGame) return;
            try
            {
                IsJoiningGame = true;
                if (obj is ObserverGameItemModel entry)
                {
                    using (var cl = _loginService.GetDefaultAuthClient())
                    {
                        var resp = await Services.HttpUtil.Request<JoinObserverGameResponse>(cl,
                            new JoinObserverGame
                            {
                                UseLastLoginCharacter = true,
                                ArenaInstanceId = entry.ArenaInstanceId,
                            });

                        // A null or unsuccessful response leaves the login, character and active
                        // view unchanged.
                        if (resp != null && resp.Success)
                        {
                            var gameVM = App.UnityContainer.Resolve<GameViewModel>();
                            var login =
                                resp.ObserverLoginCharacter;
                            // When the server names an observer login, the matching local account
                            // is found by username; if none matches, SelectedLogin becomes null
                            // and the game is neither started nor activated.
                            if (login != null)
                            {
                                // Update our app login to the login we are joining as
                                _loginService.GameLoginSettings.SelectedLogin =
                                    _loginService.Accounts.FirstOrDefault((o) => o.Username == login.Account);
                                // If we found the account login, update the selected character and start the game
                                if (_loginService.GameLoginSettings.SelectedLogin != null)
                                {
                                    // The character is chosen by the name the server returned; if
                                    // no character matches, this is set to null before StartGame
                                    // is called.
                                    _loginService.GameService.SelectedCharacterLogin =
                                        _loginService.GameLoginSettings.SelectedLogin.CharacterLogins.FirstOrDefault(
                                            (o) => o.GameCharacter.Name == login.Name);
                                    _loginService.GameService.StartGame();
                                    gameVM.ActivateGame();
                                }
                            }
                            else
                            {
                                // Without an observer login from the server, only the game view is
                                // activated, with the current login kept.
                                gameVM.ActivateGame();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error("Joining observer game failed", e);
            }
            finally
            {
                IsJoiningGame = false;
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public async Task CmdRefreshObserversCommand()
        {
            // The request runs on the thread pool, and the collection is changed only inside
            // Dispatcher.Invoke because a bound ObservableCollection has to be modified on the UI
            // thread.
            await Task.Run(async () =>
            {
                using (var cl = _loginService.GetDefaultAuthClient())
                {
                    var resp =
                        await Services.HttpUtil.Request<GetAvailableObserverGamesResponse>(cl,
                            new GetAvailableObserverGames());
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        // The list is cleared before the null check, so a failed request leaves it
                        // empty rather than stale.
                        ObserverGames.Clear();
                        if (resp != null)
                        {
                            // ServiceStack's ConvertTo copies the properties that match by name
                            // from each server record into a new item model.
                            ObserverGames.AddRange(resp.ObserverGames.Select((o) => o.ConvertTo<ObserverGameItemModel>()));
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Applies a pushed update for one arena: removes every item whose ArenaId equals
        /// FilterId, then appends the games in the response.
        /// </summary>
        public async Task HandleResponseFilter(GetAvailableObserverGamesResponse resp)
        {
            try
            {
                if (resp != null)
                {
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        // ToList takes a snapshot first, since removing items while enumerating
                        // the live collection would throw; for entries with arenas A, B, A and
                        // FilterId A, both A entries are removed, B stays, and the response's
                        // games are appended after B.
                        foreach (var old in ObserverGames.Where((o) => o.ArenaId == resp.FilterId).ToList())
                        {
                            ObserverGames.Remove(old);
                        }

                        ObserverGames.AddRange(resp.ObserverGames.Select((o) => o.ConvertTo<ObserverGameItemModel>()));
                    });
                }
            }
            catch (Exception e)
            {
                _log.Error("Applying observer game list update failed", e);
            }
        }
        
        /// <summary>
        /// Same compare-store-notify helper as in ObserverGameItemModel: returns false without
        /// notifying when the values are equal.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// The full refresh completes before the subscription request is sent.
        /// </summary>
        public async Task OnVisible()
        {
            var login = _loginService.GetDefaultAuthClient();
            await CmdRefreshObserversCommand();
            await HttpUtil.Request<SubscribeViewResponse>(login, new SubscribeView
            {
                Subscription = EViewSubscription.ObserverList
            });
        }

        /// <summary>
        /// Tells the server to stop the observer-list subscription that OnVisible started.
        /// </summary>
        public async Task OnHidden()
        {
            await HttpUtil.Request<UnsubscribeViewResponse>(_loginService.GetDefaultAuthClient(),
                new UnsubscribeView
                {
                    Subscription = EViewSubscription.ObserverList
                });
        }
    }
}

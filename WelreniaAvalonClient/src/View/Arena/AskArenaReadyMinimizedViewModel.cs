/*
 * Drives the countdown and two-step accept flow of a minimized arena ready check. The constructor
 * resolves MainControlViewModel and starts a 300 ms dispatcher timer. Once DialogItem has a
 * MetroDialog, each tick of UpdateCallback fixes MaxSeconds from Expires, recomputes
 * SecondsRemaining and ElapsedSeconds, and refreshes MatchAcceptText. The timer stops itself when
 * time runs out or every member of both groups is ready. CmdAcceptMatchCommand first only flips
 * IsConfirmed. A later call sends AcceptArenaReady; on success it marks the local user ready, may
 * launch the game hidden, and silently accepts the dialog.
 */
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Game;
using RalvoZa.Controllers.Group;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Unity;

namespace Welrenia.Avalon.Client.View.Arena
{
    /// <summary>
    /// Backs the minimized arena ready check. Its timer ticks every 300 ms on the dispatcher of the
    /// thread that constructs it, so it must be created on the UI thread for ticks to update
    /// bindings. IMultiView: each ready check's view gets its own model and countdown.
    /// </summary>
    public class AskArenaReadyMinimizedViewModel : INotifyPropertyChanged, IMultiView
    {
        /// <summary>
        /// Used only to record exceptions swallowed by CmdAcceptMatchCommand, at Info level.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly DispatcherTimer _dispatcherTimer; // Dispatcher-based timer
        private readonly LoginService _loginService;
        private GroupItemModel _allyGroup;
        private DialogMessageItemModel _dialogItem;

        private double _elapsedSeconds;
        private DateTimeOffset _expires;
        private GameService _gameService;
        private bool _isConfirmed;
        /// <summary>
        /// Zero means not captured yet; UpdateCallback fills it on its first tick that has a
        /// dialog, and it stays fixed after that.
        /// </summary>
        private double _maxSeconds;

        private MainControlViewModel _mainControlViewModel;
        private GroupItemModel _opposingGroup;
        private double _secondsRemaining;

        /// <summary>
        /// The four-argument DispatcherTimer constructor starts the timer at once, so ticks begin
        /// before Expires or DialogItem are set. UpdateCallback ignores ticks until
        /// DialogItem.MetroDialog exists, which keeps MaxSeconds from being captured early.
        /// </summary>
        public AskArenaReadyMinimizedViewModel(LoginService loginService, GameService gameService)
        {
            _loginService = loginService;
            GameService = gameService;
            _loginService = loginService;
            // Resolved from the application container rather than injected. It is only used,
            // through a null-conditional call, to launch the game hidden after a successful
            // accept.
            MainControlViewModel = App.UnityContainer.Resolve<MainControlViewModel>();

            // Use Dispatcher timer with Normal priority
            _dispatcherTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(300), DispatcherPriority.Normal, UpdateCallback, Dispatcher.CurrentDispatcher);
        }

        public GroupItemModel AllyGroup
        {
            get => _allyGroup;
            set
            {
                if (Equals(value, _allyGroup)) return;
                _allyGroup = value;
                OnPropertyChanged();
            }
        }

        public DialogMessageItemModel DialogItem
        {
            get => _dialogItem;
            set
            {
                if (Equals(value, _dialogItem)) return;
                _dialogItem = value;
                OnPropertyChanged();
            }
        }

        public double ElapsedSeconds
        {
            get => _elapsedSeconds;
            set
            {
                if (value == _elapsedSeconds) return;
                _elapsedSeconds = value;
                OnPropertyChanged();
            }
        }

        public DateTimeOffset Expires
        {
            get => _expires;
            set
            {
                if (value.Equals(_expires)) return;
                _expires = value;
                OnPropertyChanged();
            }
        }

        public GameService GameService
        {
            get => _gameService;
            set => _gameService = value;
        }

        /// <summary>
        /// Computed, so it has no setter of its own. The IsConfirmed setter and a successful accept
        /// raise change notices for it.
        /// </summary>
        public bool IsAcceptButtonHidden => _loginService.MyUser.IsReady && IsConfirmed;

        public bool IsConfirmed
        {
            get => _isConfirmed;
            set
            {
                if (value == _isConfirmed) return;
                _isConfirmed = value;
                OnPropertyChanged();
                // Raised by name because IsAcceptButtonHidden depends on this value.
                OnPropertyChanged("IsAcceptButtonHidden");
            }
        }

        public MainControlViewModel MainControlViewModel
        {
            get => _mainControlViewModel;
            set => _mainControlViewModel = value;
        }

        public string MatchAcceptText
        {
            get
            {
                try
                {
                    if (AllyGroup != null && OpposingGroup != null)
                    {
                        // The total counts group sizes, while the ready count counts actual
                        // members. For example, allies of size 3 with 2 ready and opponents of
                        // size 3 with 3 ready give "5/6 Accepted". If either group is missing, or
                        // any exception occurs, the result is null.
                        var maxReadyCount = AllyGroup.GroupSize + OpposingGroup.GroupSize;
                        var readyCount =
                            AllyGroup.GroupMembers.Count(model => model.IsReady) +
                            OpposingGroup.GroupMembers.Count(model => model.IsReady);
                        return $"{readyCount}/{maxReadyCount} Accepted";
                    }
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        public double MaxSeconds
        {
            get => _maxSeconds;
            set
            {
                if (value == _maxSeconds) return;
                _maxSeconds = value;
                OnPropertyChanged();
            }
        }

        public GroupItemModel OpposingGroup
        {
            get => _opposingGroup;
            set
            {
                if (Equals(value, _opposingGroup)) return;
                _opposingGroup = value;
                OnPropertyChanged();
            }
        }

        public double SecondsRemaining
        {
            get => _secondsRemaining;
            set
            {
                if (value == _secondsRemaining) return;
                _secondsRemaining = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// The first call only confirms; the request is sent on a call made while IsConfirmed is
        /// already true.
        /// </summary>
        public async Task CmdAcceptMatchCommand()
        {
            try
            {
                if (!IsConfirmed)
                {
                    await CmdConfirmClassCommand();
                    return;
                }

                // The request and the success steps below run on a thread-pool thread, so these
                // property notices and the dialog call happen off the UI thread.
                await Task.Run(async () =>
                {
                    using var httpClient = _loginService.GetDefaultAuthClient();
                    var acceptArenaReady = new AcceptArenaReady();
                    var response = await HttpUtil.Request<AcceptArenaReadyResponse>(httpClient, acceptArenaReady);
                    // A null response or Success false leaves the user and dialog unchanged.
                    if (response is { Success: true })
                    {
                        _loginService.MyUser.IsReady = true;
                        OnPropertyChanged(nameof(IsAcceptButtonHidden));
                        if (!GameService.IsGameOpen)
                            MainControlViewModel?.MainWindowAction.Execute(EGameActionCommand.LaunchGameHidden);
                        await DialogItem.MetroDialog.Model.CmdAcceptSilentCommand(DialogItem);
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside Task.Run surface through the await and end here, where
                // they are logged and not rethrown.
                _log?.Info(ex);
            }
        }

        public async Task CmdConfirmClassCommand()
        {
            // When reached from CmdAcceptMatchCommand this always sets true, because that path is
            // taken only while IsConfirmed is false.
            IsConfirmed = !IsConfirmed;
        }

        private async void UpdateCallback(object sender, EventArgs e)
        {
            // Example with Expires 20 s ahead at the first tick: MaxSeconds is 20. Five seconds
            // later SecondsRemaining is 15 and ElapsedSeconds is 5. After expiry, SecondsRemaining
            // clamps to 0 and ElapsedSeconds equals MaxSeconds.
            if (DialogItem?.MetroDialog != null)
            {
                // Set MaxSeconds only once, at the start
                if (MaxSeconds == 0)
                    MaxSeconds = (Expires - DateTimeOffset.UtcNow).TotalSeconds;

                // Calculate time remaining and elapsed
                SecondsRemaining = Math.Max(0, (Expires - DateTimeOffset.UtcNow).TotalSeconds);

                ElapsedSeconds = MaxSeconds - SecondsRemaining;

                // A null member counts as not ready. A missing group or member list yields a
                // non-true result, so only expiry stops the timer then. An empty member list
                // passes All, so empty lists on both sides stop the timer at once.
                if (SecondsRemaining <= 0 || (AllyGroup?.GroupMembers?.All(o => o != null && o.IsReady) == true &&
                                              OpposingGroup?.GroupMembers?.All(o => o != null && o.IsReady) == true))
                {
                    // Stop the timer
                    _dispatcherTimer?.Stop();
                }

                // MatchAcceptText has no backing field, so raising it every tick makes readiness
                // changes in the groups appear on screen.
                OnPropertyChanged("MatchAcceptText");
            }
        }
    }
}

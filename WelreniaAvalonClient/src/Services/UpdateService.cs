/*
 * Polls for application updates and gets the app restarted once a newer release has been applied.
 * Update runs the Squirrel UpdateManager, reports download progress through Progress, and sets
 * IsUpdateAvailable when the resulting version differs from the installed one. Setting that flag
 * restarts the app after a short delay. If a user is logged in, it instead keeps asking them to
 * log out through a repeating dialog until they accept or let it expire. IsCheckingForUpdates,
 * IsUpdateAvailable and Progress each raise change notifications for UpdateMessage, whose text is
 * derived from all three.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using log4net;
using MahApps.Metro.IconPacks;
using Squirrel;
using Welrenia.Avalon.Client.View.Dialog;
using System.Windows.Threading;

namespace Welrenia.Avalon.Client.Services
{
    public class UpdateService : SubService
    {
        private readonly GameService _gameService;
        private readonly LoginService _loginService;
        private bool _isCheckingForUpdates;
        private bool _isUpdateAvailable;
        private int _progress;
        public bool IsCheckingForUpdates
        {
            get => _isCheckingForUpdates;
            set
            {
                // An unchanged value returns early, so no notifications are raised.
                if (value == _isCheckingForUpdates) return;
                _isCheckingForUpdates = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(UpdateMessage));
            }
        }

        public bool IsUpdateAvailable
        {
            get => _isUpdateAvailable;
            set
            {
                if (value == _isUpdateAvailable) return;
                _isUpdateAvailable = value;
                OnPropertyChanged();
                // Only the change to true starts the restart flow. The three-second delay runs on
                // the thread pool, so the setter returns at once.
                if (value)
                    Task.Run(async () =>
                    {
                        await Task.Delay(3000);
                        if (_loginService.IsLoggedIn)
                            await StartDialogCycle();
                        else
                            RestartApp();
                    });
                OnPropertyChanged(nameof(UpdateMessage));
            }
        }

        public int Progress
        {
            get => _progress;
            set
            {
                if (value == _progress) return;
                _progress = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(UpdateMessage));
            }
        }

        public string UpdateMessage
        {
            get
            {
                // An available update takes priority over checking. Within checking, a Progress of
                // 0 or less means nothing has been downloaded yet. For example, Progress 45 while
                // checking gives "Downloading Updates... 45%".
                if (IsUpdateAvailable)
                    return "Update Available... Restarting";

                if (IsCheckingForUpdates)
                {
                    if (Progress <= 0)
                        return "Checking for Updates...";

                    return $"Downloading Updates... {Progress}%";
                }

                return string.Empty;
            }
        }

        private readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!);

        public UpdateService(GameService gameService, LoginService loginService)
        {
            _gameService = gameService;
            _loginService = loginService;
        }

        /// <summary>
        /// Repeats until cts is cancelled, which happens only when the user accepts or when the
        /// thirty-second timer expires without a dismissal. Each round opens the dialog on the UI
        /// thread and holds for 29 seconds after the dialog call returns, then pauses one more
        /// second. A dismissed dialog therefore comes back about every thirty seconds.
        /// </summary>
        private async Task StartDialogCycle()
        {
            var cts = new CancellationTokenSource();
            while (!cts.IsCancellationRequested)
            {
                await Task.Delay(1000);
                if (_loginService.IsLoggedIn)
                    await Application.Current.Dispatcher.Invoke(async () =>
                     {
                         // Settled by whichever comes first of decline, accept or the 30-second
                         // timer. TrySetResult lets only the first of them win.
                         var expirationTcs = new TaskCompletionSource<bool>();
                         var expirationTimeCts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
                         // If the user neither declines nor accepts within 30 seconds, this
                         // callback wins the race, stops the cycle, logs out and restarts.
                         expirationTimeCts.Token.Register(async () =>
                         {
                             if (expirationTcs.TrySetResult(false))
                             {
                                 cts.Cancel();
                                 await LogoutRestart();
                             }
                         });

                         var dialogKeyword = "UPDATE_AVAILABLE";
                         await ApplicationCommands.OpenDialog(new DialogMessageItemModel()
                         {
                             Header = "New Update Available",
                             Icon = new PackIconMaterial()
                             {
                                 Kind = PackIconMaterialKind.Update
                             },
                             Message = "Please Logout to install the latest update.",
                             AcceptText = "Log Out",
                             DeclineText = "Dismiss 30s",
                             DeclineAction = () =>
                             {
                                // Declining only settles the race so that the timer does nothing.
                                // The loop keeps running and asks again in the next round.
                                expirationTcs.TrySetResult(false);
                             },
                             AffirmAction = async () =>
                             {
                                 expirationTcs.TrySetResult(true);
                                 cts.Cancel();
                                 await LogoutRestart();
                             },
                             DuplicationKey = dialogKeyword
                         }, true);
                         await Task.Delay(TimeSpan.FromSeconds(29));
                     });
                else 
                    RestartApp();
            }
        }

        /// <summary>
        /// Logs out of the game and out of the main window on the UI thread. A failure in either
        /// step is ignored, so RestartApp is always reached.
        /// </summary>
        private async Task LogoutRestart()
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                try
                {
                    if (_gameService.IsGameOpen) 
                        _gameService.Logout();
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    await MainWindowViewModel.CurrentMainWindowViewModel.CmdLogout();
                }
                catch (Exception)
                {
                    // ignored
                }

                RestartApp();
            });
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

        public override void Initialize()
        {
            // The base loop reads these values on every pass. A check therefore starts every 60
            // seconds, and each pass's token is cancelled after 120 seconds.
            UpdateInterval = TimeSpan.FromSeconds(60);
            UpdateTimeout = TimeSpan.FromSeconds(120);
            base.Initialize();
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Shutdown(CancellationToken token)
        {
            base.Shutdown(token);
        }

        /// <summary>
        /// Any exception from UpdateManager.RestartApp is swallowed, and callers continue as if the
        /// call returned.
        /// </summary>
        public async void RestartApp()
        {
            try
            {
                UpdateManager.RestartApp();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Start calls this without awaiting, so the loop's next interval begins as soon as this
        /// method reaches its first await.
        /// </summary>
        public override async void Update(CancellationToken token)
        {
            try
            {
                Progress = 0;
                // Progress is reset to 0 first, so UpdateMessage reads "Checking for Updates..."
                // rather than a leftover percentage.
                IsCheckingForUpdates = true;
                using (var mgr = new UpdateManager("https://updates.example/avalon/client"))
                {
                    // Check and extract last release and check version 
                    if (mgr.IsInstalledApp)
                    {
                        // UpdateApp downloads and applies the newest release and feeds its
                        // percentage into Progress.
                        var updateInfo = await mgr.UpdateApp(i => Progress = i);
                        _log?.Info(updateInfo?.PackageName + " package was found.");
                        var appVersion = mgr.CurrentlyInstalledVersion();
                        // A differing version means a new release was applied. Setting
                        // IsUpdateAvailable starts the restart flow in its setter.
                        if (updateInfo != null && updateInfo.Version != appVersion)
                        {
                            _log?.Info($"Update found {updateInfo.Version}");
                            IsUpdateAvailable = true;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // A failure is only logged as a warning. The next pass tries again after
                // UpdateInterval.
                _log?.Warn(e.Message);
            }
            finally
            {
                 // The current message stays on screen for at least one more second before the
                 // flag may be cleared.
                 await Task.Delay(1000);
                // When an update is available the checking flag stays set. UpdateMessage still
                // shows the update text, because it checks IsUpdateAvailable first.
                if(!IsUpdateAvailable)
                    IsCheckingForUpdates = false;
            }

            base.Update(token);
        }
    }
}

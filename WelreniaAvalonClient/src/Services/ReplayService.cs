using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using log4net;
using Newtonsoft.Json;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.View.Profile;
using Welrenia.Avalon.Communication.DataObject.DTO.Replay;
using Welrenia.Avalon.Communication.DataObject.SignalR;

namespace Welrenia.Avalon.Client.Services
{
    /// <summary>
    /// Drives the replay video in the popout browser and keeps spectators in step. The spectate
    /// host's play, pause, seek and replay changes are relayed through the replay routes; the
    /// other spectators receive them as the hub's SendSpectateCommand and apply them to their own
    /// player while sync is on. The page's player is reached as the script object "player".
    /// </summary>
    public class ReplayService : SubService
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ChatService _chatService;
        private readonly LoginService _loginService;
        private int? _currentMatchId;
        private string _currentMatchUrl;
        private double _currentTime;
        private bool _isPlaying;
        private bool _isReplaySyncEnabled = true;

        public ReplayService(SubscriptionService subscriptionService, LoginService loginService, ChatService chatService)
        {
            _loginService = loginService;
            _chatService = chatService;
            subscriptionService.SpectateCommandReceived += OnSpectateCommandReceived;
        }

        #region Properties

        public int? CurrentMatchId
        {
            get => _currentMatchId;
            private set
            {
                if (value == _currentMatchId) return;
                _currentMatchId = value;
                OnPropertyChanged();
            }
        }

        public string CurrentMatchUrl
        {
            get => _currentMatchUrl;
            private set
            {
                if (value == _currentMatchUrl) return;
                _currentMatchUrl = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Playback position in seconds, as last reported by the player.
        /// </summary>
        public double CurrentTime
        {
            get => _currentTime;
            private set
            {
                if (value.Equals(_currentTime)) return;
                _currentTime = value;
                OnPropertyChanged();
            }
        }

        public bool IsPlaying
        {
            get => _isPlaying;
            private set
            {
                if (value == _isPlaying) return;
                _isPlaying = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// While on, playback commands of the spectate host are applied to the popout player.
        /// </summary>
        public bool IsReplaySyncEnabled
        {
            get => _isReplaySyncEnabled;
            set
            {
                if (value == _isReplaySyncEnabled) return;
                _isReplaySyncEnabled = value;
                OnPropertyChanged();
            }
        }

        private bool IsSpectateHost => _loginService?.MyUser?.IsSpectateHost == true;

        private Guid MyUserId => _loginService?.MyUser?.UserId ?? Guid.Empty;

        private static MainControlViewModel MainControlViewModel => MainControlViewModel.CurrentMainControlViewModel;

        #endregion

        #region Popout events

        /// <summary>
        /// A player event posted by the popout page. The position and replay are recorded; the
        /// spectate host relays play, pause and seek to its spectators.
        /// </summary>
        public async Task OnPlayerEventMessage(PlyrEventMessage msg)
        {
            if (msg == null) return;

            if (msg.NewTime != null) CurrentTime = msg.NewTime.Value;
            if (msg.MatchId != null) CurrentMatchId = msg.MatchId;
            if (!string.IsNullOrWhiteSpace(msg.MatchUrl)) CurrentMatchUrl = msg.MatchUrl;

            EPlayerCommand? command = msg.Action?.ToLowerInvariant() switch
            {
                "play" or "playing" => EPlayerCommand.Play,
                "pause" => EPlayerCommand.Pause,
                "seeked" => EPlayerCommand.Seek,
                _ => null
            };
            if (command == null) return;

            if (command == EPlayerCommand.Play) IsPlaying = true;
            if (command == EPlayerCommand.Pause) IsPlaying = false;

            if (IsSpectateHost)
                await SendCommand(CreateCommand(command.Value));
        }

        /// <summary>
        /// The popout loaded another page. A replay page's match id is read from its "m" query
        /// value and the host's spectators are sent to it; closing the popout ends spectating of
        /// someone else's replay.
        /// </summary>
        public async Task BrowserUrlChanged()
        {
            var url = MainControlViewModel?.PopoutBrowserUrl;
            if (string.IsNullOrWhiteSpace(url)) return;

            if (url == "about:blank")
            {
                CurrentMatchUrl = null;
                CurrentMatchId = null;
                CurrentTime = 0;
                IsPlaying = false;
                if (_loginService?.MyUser?.IsSpectating == true && !IsSpectateHost)
                {
                    using var cl = _loginService.GetDefaultAuthClient();
                    await HttpUtil.Request<LeaveSpectateModeResponse>(cl, new LeaveSpectateMode());
                }

                return;
            }

            CurrentMatchUrl = url;
            CurrentMatchId = Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                             int.TryParse(HttpUtility.ParseQueryString(uri.Query)["m"], out var matchId)
                ? matchId
                : null;
            CurrentTime = 0;
            IsPlaying = false;

            if (IsSpectateHost)
                await SendCommand(CreateCommand(EPlayerCommand.Load));
        }

        #endregion

        #region Commands

        /// <summary>
        /// Shares the replay at the current position as a chat object in the selected channel;
        /// clicking it opens the replay there.
        /// </summary>
        public async Task SuggestReplay()
        {
            if (string.IsNullOrWhiteSpace(CurrentMatchUrl)) return;

            var channel = HomeViewModel.CurrentHomeViewModel?.SelectedChannel;
            var message = _chatService.GetChatMessage("", channel);
            message.UniqueChatObject = new ChatMessageObject
            {
                DisplayName = $"Replay{(CurrentMatchId is { } id ? $" #{id:N0}" : "")} [{ProfileCommentTextView.FormatTime(CurrentTime)}]",
                Action = EChatMessageAction.ReplaySuggest,
                Id = CurrentMatchId ?? 0,
                UniqueId = MyUserId,
                CustomData = JsonConvert.SerializeObject(CreateCommand(EPlayerCommand.Load), ConfigManager.IgnoreSerializerErrorSettings)
            };
            await _chatService.SendMessage(message, channel);
        }

        /// <summary>
        /// Turns following the host on or off; turning it on catches up with the host at once.
        /// </summary>
        public async Task ToggleReplaySync()
        {
            IsReplaySyncEnabled = !IsReplaySyncEnabled;
            if (IsReplaySyncEnabled)
                await ResyncReplay();
        }

        /// <summary>
        /// Asks the spectate host for its replay and position; the host answers with a seek.
        /// </summary>
        public async Task ResyncReplay()
        {
            var command = CreateCommand(EPlayerCommand.Resync);
            command.ResyncRequestUserId = MyUserId;
            await SendCommand(command);
        }

        /// <summary>
        /// Appends the player's position as "[mm:ss]" to the comment being written, the form the
        /// comment view turns into a link.
        /// </summary>
        public async Task AddTimestamp(ScoreboardCommentItemModel comment)
        {
            if (comment == null) return;

            var time = await GetPlayerTime() ?? CurrentTime;
            var text = comment.Description ?? string.Empty;
            if (text.Length > 0 && !char.IsWhiteSpace(text[^1])) text += " ";
            comment.Description = $"{text}[{ProfileCommentTextView.FormatTime(time)}] ";
        }

        #endregion

        #region Spectate commands

        private SendSpectateCommand CreateCommand(EPlayerCommand command)
        {
            return new SendSpectateCommand
            {
                Command = command,
                IsPlaying = IsPlaying,
                MatchId = CurrentMatchId,
                MatchUrl = CurrentMatchUrl,
                RequestUserId = MyUserId,
                Time = TimeSpan.FromSeconds(CurrentTime)
            };
        }

        private async Task SendCommand(SendSpectateCommand command)
        {
            try
            {
                using var cl = _loginService.GetDefaultAuthClient();
                await HttpUtil.Request<SendSpectateCommandResponse>(cl, command);
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
        }

        /// <summary>
        /// A command from the hub or from a clicked replay suggestion. A suggestion opens its
        /// replay; the host answers a resync; other commands are applied while sync is on. The
        /// user's own commands are ignored.
        /// </summary>
        private async void OnSpectateCommandReceived(SendSpectateCommand command)
        {
            try
            {
                if (command == null) return;

                if (command.Command == EPlayerCommand.Resync)
                {
                    if (IsSpectateHost && command.ResyncRequestUserId != MyUserId)
                    {
                        CurrentTime = await GetPlayerTime() ?? CurrentTime;
                        var reply = CreateCommand(EPlayerCommand.Seek);
                        reply.ResyncRequestUserId = command.ResyncRequestUserId;
                        await SendCommand(reply);
                    }

                    return;
                }

                if (command.RequestUserId == MyUserId && command.Command != EPlayerCommand.Load) return;
                if (command.Command != EPlayerCommand.Load && !IsReplaySyncEnabled) return;

                await ApplyCommand(command);
            }
            catch (Exception e)
            {
                _log?.Warn(e);
            }
        }

        private async Task ApplyCommand(SendSpectateCommand command)
        {
            var mainControlViewModel = MainControlViewModel;
            if (mainControlViewModel == null) return;

            // Another replay is opened first and waited for.
            if (!string.IsNullOrWhiteSpace(command.MatchUrl) && command.MatchUrl != mainControlViewModel.PopoutBrowserUrl)
            {
                mainControlViewModel.IsVideoPopoutVisible = true;
                mainControlViewModel.PopoutBrowserUrl = command.MatchUrl;
                await WaitForPlayer();
            }

            if (command.Time != null)
                await RunPlayerScript($"player.currentTime = {command.Time.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture)}");

            if (command.Command == EPlayerCommand.Pause || command.Command != EPlayerCommand.Play && !command.IsPlaying)
                await RunPlayerScript("player.pause()");
            else
                await RunPlayerScript("player.play()");
        }

        #endregion

        #region Player

        private async Task<string> RunPlayerScript(string script)
        {
            var browser = MainControlViewModel?.View?.PopoutWebBrowser;
            if (browser?.CoreWebView2 == null) return null;
            return await browser.CoreWebView2.ExecuteScriptAsync(script);
        }

        /// <summary>
        /// Polls player.ready every 300 ms, for at most 15 seconds.
        /// </summary>
        private async Task WaitForPlayer()
        {
            for (var i = 0; i < 50; i++)
            {
                await Task.Delay(300);
                if (await RunPlayerScript("player.ready") == "true") return;
            }
        }

        private async Task<double?> GetPlayerTime()
        {
            var result = await RunPlayerScript("player.currentTime");
            return double.TryParse(result, NumberStyles.Float, CultureInfo.InvariantCulture, out var time) ? time : null;
        }

        #endregion

        #region ISubService

        public override void Login()
        {
        }

        public override void Logout()
        {
        }

        public override void OnGameStart()
        {
        }

        #endregion
    }
}

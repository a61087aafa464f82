/*
 * Drives an in-game chat overlay that sits over an embedded game window. It holds the chat box
 * text, turns typed prefixes into a chat mode, filters an online-user list for whisper completion,
 * keeps a short history of sent lines and sends messages through ChatService. Typed text flows
 * through the WhisperMessage setter, which picks the mode and decides whether the whisper list
 * shows by refilling OnlineUserFilterText; that refreshes the filtered view and resets the
 * selection. Focus moves between game and chat box through ActivateUi, FocusChatBox and
 * GameService.ActivateGame, and sending or escaping hands focus back to the game. Size and
 * location changes are forwarded to GameService to hide or resize the game window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.Util;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.Annotations;
using log4net;
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using Unity;
using Unity.Resolution;

namespace Welrenia.Avalon.Client.View.Game
{
    public class GameViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Typed prefixes in WhisperMessage select only Say, Group, Broad and Stream. In
        /// CmdSendMessageCommand's mode switch, Whisper and Guild fall through and keep the type
        /// and channel that ChatService.GetChatMessage and DefaultChannel gave.
        /// </summary>
        public enum EChatMode
        {
            Broad,
            Whisper,
            Group,
            Guild,
            Stream,
            Say
        }

        private readonly DialogCoordinator _dialogCoordinator;

        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private DelegateCommand _escapeCommand;
        /// <summary>
        /// Window handle of the airspace window, read once in ActivateUi and reused while it is
        /// nonzero.
        /// </summary>
        private nint _airspaceHandle;
        private EChatMode _chatMode = EChatMode.Broad;
        /// <summary>
        /// Resolved lazily from the container on the first ActivateUi call and kept afterwards.
        /// </summary>
        private MainControlViewModel _mainControlVm;
        /// <summary>
        /// Screen cursor position saved when the chat wheel opens, so HandleChatWheel can put the
        /// cursor back when it closes.
        /// </summary>
        private System.Drawing.Point _originalPosition;
        private DelegateCommand _nextMessageCommand;

        private DelegateCommand _previousMessageCommand;
        private string _onlineUserFilterText;
        private DelegateCommand _sendMessageCommand;
        private bool _isChatAutoScrolling;
        private bool _isChatRadioActive;
        private bool _isChatSelected;
        private bool _isChatWheelActive;
        private bool _isChatWindowVisible;
        private bool _isWhisperListVisible;
        private int _selectedUserIndex;
        private UserItemModel _selectedWhisperUser;
        private string _whisperMessage;
        /// <summary>
        /// Cleared to Guid.Empty whenever the whisper list becomes visible, so a fresh pick from
        /// the list is needed.
        /// </summary>
        private Guid _whisperTargetUserId;

        /// <summary>
        /// Resolves from the Unity container on every read; whether callers get one shared instance
        /// depends on how the container registers the type.
        /// </summary>
        public static GameViewModel CurrentGameViewModel
        {
            get { return App.UnityContainer.Resolve<GameViewModel>(); }
        }

        public EChatMode ChatMode
        {
            get { return _chatMode; }
            set
            {
                if (value == _chatMode)
                {
                    return;
                }
                _chatMode = value;
                OnPropertyChanged();
            }
        }

        public ChatService ChatService { get; }

        /// <summary>
        /// Like the other command properties, the command is built on first read and cached, and
        /// its delegate awaits the matching Cmd method.
        /// </summary>
        public DelegateCommand EscapeCommand
        {
            get
            {
                return _escapeCommand ?? (_escapeCommand = new DelegateCommand(async () =>
                {
                    await CmdEscapeCommand();
                }));
            }
        }

        public GameService GameService { get; set; }

        public bool IsChatAutoScrolling
        {
            get { return _isChatAutoScrolling; }
            set
            {
                if (value == _isChatAutoScrolling)
                {
                    return;
                }
                _isChatAutoScrolling = value;
                OnPropertyChanged();
            }
        }

        public bool IsChatRadioActive
        {
            get { return _isChatRadioActive; }
            set
            {
                if (value == _isChatRadioActive)
                {
                    return;
                }
                _isChatRadioActive = value;
                OnPropertyChanged();
                // The radio is the chat wheel: the cursor's place is saved as it opens and restored as it closes.
                IsChatWheelActive = value;
            }
        }

        /// <summary>
        /// Unlike most setters here, there is no equality check, so every assignment raises the
        /// notification and reruns the focus logic.
        /// </summary>
        public bool IsChatSelected
        {
            get { return _isChatSelected; }
            set
            {
                _isChatSelected = value;
                OnPropertyChanged();

                if (value)
                {
                    try
                    {
                        IsChatWindowVisible = true;

                        // A lone "/" (set by FocusInGameChat with isSlash) gets the caret placed
                        // after it so typing continues the command. Any other text is selected so
                        // the next keystroke replaces it. Exceptions here, such as a missing View,
                        // are swallowed.
                        if (WhisperMessage != string.Empty)
                        {
                            if (WhisperMessage == "/")
                            {
                                View.ChatTextBox.CaretIndex = 1;
                            }
                            else
                            {
                                View.ChatTextBox.SelectAll();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Leaving chat hides the window and turns auto-scroll back on, so the log
                    // follows new lines while the user is not reading it.
                    IsChatWindowVisible = false;
                    IsChatAutoScrolling = true;
                }
            }
        }

        public bool IsChatWheelActive
        {
            get { return _isChatWheelActive; }
            set
            {
                if (value == _isChatWheelActive)
                {
                    return;
                }
                _isChatWheelActive = value;
                OnPropertyChanged();
                HandleChatWheel();
            }
        }

        public bool IsChatWindowVisible
        {
            get { return _isChatWindowVisible; }
            set
            {
                if (value == _isChatWindowVisible)
                {
                    return;
                }
                _isChatWindowVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsWhisperListVisible
        {
            get { return _isWhisperListVisible; }
            set
            {
                if (value == _isWhisperListVisible)
                {
                    return;
                }
                _isWhisperListVisible = value;
                OnPropertyChanged();
            }
        }

        public LoginService LoginService { get; }

        public DelegateCommand NextMessageCommand
        {
            get
            {
                return _nextMessageCommand ?? (_nextMessageCommand = new DelegateCommand(async () =>
                {
                    await CmdNextMessageCommand();
                }));
            }
        }

        /// <summary>
        /// Each change refreshes the filtered view, re-evaluating OnlineUserViewSourceOnFilter for
        /// every user, and moves the selection back to the first entry.
        /// </summary>
        public string OnlineUserFilterText
        {
            get { return _onlineUserFilterText; }
            set
            {
                if (value == _onlineUserFilterText)
                {
                    return;
                }
                _onlineUserFilterText = value;
                OnPropertyChanged();
                OnlineUserViewSource.View.Refresh();
                SelectedUserIndex = 0;
            }
        }

        public CollectionViewSource OnlineUserViewSource { get; set; } = new CollectionViewSource();

        public DelegateCommand PreviousMessageCommand
        {
            get
            {
                return _previousMessageCommand ?? (_previousMessageCommand = new DelegateCommand(async () =>
                {
                    await CmdPreviousMessageCommand();
                }));
            }
        }

        /// <summary>
        /// The constructor argument is only an initial capacity; CmdSendMessageCommand trims the
        /// list to the newest 10 entries.
        /// </summary>
        public List<string> PreviousMessages { get; set; } = new List<string>(5);

        public RuntimeSettings RuntimeSettings { get; set; }

        /// <summary>
        /// No equality check; raising SelectedWhisperUser too makes bindings reread the user after
        /// an index change.
        /// </summary>
        public int SelectedUserIndex
        {
            get { return _selectedUserIndex; }
            set
            {
                _selectedUserIndex = value;
                OnPropertyChanged();
                OnPropertyChanged("SelectedWhisperUser");
            }
        }

        public UserItemModel SelectedWhisperUser
        {
            get { return _selectedWhisperUser; }
            set
            {
                _selectedWhisperUser = value;
                OnPropertyChanged();
                if (value != null)
                {
                    // Keeps the picked user visible in the whisper list when arrow keys move the
                    // selection past the visible rows.
                    View?.WhisperUserListBox?.ScrollIntoView(value);
                }
            }
        }

        public DelegateCommand SendMessageCommand
        {
            get
            {
                return _sendMessageCommand ?? (_sendMessageCommand = new DelegateCommand(async () =>
                {
                    await CmdSendMessageCommand();
                }));
            }
        }

        public GameView View { get; set; }

        /// <summary>
        /// The setter interprets slash prefixes and drives the whisper list. For example, typing
        /// "/g " sets ChatMode to Group and empties the box, as "/s ", "/say " and "/b " do for
        /// their modes. "/stream " sets Stream mode.
        /// </summary>
        public string WhisperMessage
        {
            get { return _whisperMessage; }
            set
            {
                if (value == _whisperMessage)
                {
                    return;
                }
                switch (value)
                {
                    case "/s ":
                    case "/say ":
                        ChatMode = EChatMode.Say;
                        value = string.Empty;
                        break;

                    case "/g ":
                        ChatMode = EChatMode.Group;
                        value = string.Empty;
                        break;

                    case "/b ":
                        ChatMode = EChatMode.Broad;
                        value = string.Empty;
                        break;

                    case "/stream ":
                        ChatMode = EChatMode.Stream;
                        break;
                }
                _whisperMessage = value;
                OnPropertyChanged();
                // Order matters: HandleIsWhisperListVisible also rewrites OnlineUserFilterText, so
                // the filter is up to date before the list is shown.
                IsWhisperListVisible = HandleIsWhisperListVisible(value);
                if (IsWhisperListVisible)
                {
                    WhisperTargetUserId = Guid.Empty;
                }
            }
        }

        public Guid WhisperTargetUserId
        {
            get { return _whisperTargetUserId; }
            set
            {
                if (value.Equals(_whisperTargetUserId))
                {
                    return;
                }
                _whisperTargetUserId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Binds the online-user view to GroupService.Instance.Users, attaches the filter and sorts
        /// by Name ascending; the filter reads OnlineUserFilterText on each refresh.
        /// </summary>
        public GameViewModel(DialogCoordinator dialogCoordinator, GameService gameService, ChatService chatService, LoginService loginService)
        {
            _dialogCoordinator = dialogCoordinator;
            GameService = gameService;
            ChatService = chatService;
            LoginService = loginService;
            RuntimeSettings = ConfigManager.Instance.RuntimeSettings;
            OnlineUserViewSource.Source = GroupService.Instance.Users;
            OnlineUserViewSource.Filter += OnlineUserViewSourceOnFilter;
            OnlineUserViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Decides from the typed text whether to show the whisper list and sets the filter as a
        /// side effect. "/w bo" splits on spaces into ["/w","bo"], giving filter "bo" and true. "/w
        /// " gives ["/w",""], so filter "" shows all users. "/w bob hi" has three parts and ends
        /// with an empty filter and false.
        /// </summary>
        private bool HandleIsWhisperListVisible(string str)
        {
            if (str != null)
            {
                if (str.StartsWith("/w"))
                {
                    var tmp = str.Split(" ");
                    if (tmp.Length == 2)
                    {
                        OnlineUserFilterText = tmp.ElementAtOrDefault(1);
                        return true;
                    }
                }
                else
                {
                    // Regex.Split keeps captured groups, so "hi @bo" yields ["hi ","bo",""]. The
                    // last non-blank part, "bo", becomes the filter. Text with no "@word" gives
                    // one part and falls through.
                    var tmp = Regex.Split(str, "@(\\w+)");
                    if (tmp.Length > 1)
                    {
                        OnlineUserFilterText = tmp.LastOrDefault(o => !string.IsNullOrWhiteSpace(o));
                        return true;
                    }
                }
            }
            OnlineUserFilterText = string.Empty;
            return false;
        }

        /// <summary>
        /// Walks the history backwards. Text not in the history starts at the newest entry. At the
        /// first entry, ElementAtOrDefault(-1) returns null, so the text stays unchanged.
        /// </summary>
        public async Task CmdPreviousMessageCommand()
        {
            var index = PreviousMessages.IndexOf(WhisperMessage);
            if (index == -1)
            {
                WhisperMessage = PreviousMessages.LastOrDefault();
            }
            else
            {
                var message = PreviousMessages.ElementAtOrDefault(index - 1);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    WhisperMessage = message;
                }
            }
        }

        /// <summary>
        /// Moves forward only when the current text is found in the history. Past the last entry
        /// the lookup gives null and nothing changes.
        /// </summary>
        public async Task CmdNextMessageCommand()
        {
            var index = PreviousMessages.IndexOf(WhisperMessage);
            if (index != -1)
            {
                var message = PreviousMessages.ElementAtOrDefault(index + 1);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    WhisperMessage = message;
                }
            }
        }

        /// <summary>
        /// Opens chat and moves focus to the chat box through ActivateUi(true). The result is the
        /// negation of IsChatSelected as read after InvokeIfNecessary returns.
        /// </summary>
        public bool FocusInGameChat(bool isSlash = false)
        {
            ThreadUtil.InvokeIfNecessary(() =>
            {
                if (isSlash)
                {
                    WhisperMessage = "/";
                }
                TestChatMessage(nameof(FocusInGameChat));
                IsChatSelected = true;
                ActivateUi(true);
            });
            if (!IsChatSelected)
            {
                return true;
            }
            return false;
        }

        private void TestChatMessage(string message)
        {
        }

        /// <summary>
        /// The branch depends on the new value: opening stores the cursor position and closing
        /// writes it back.
        /// </summary>
        private void HandleChatWheel()
        {
            if (IsChatWheelActive)
            {
                _originalPosition = System.Windows.Forms.Cursor.Position;
                var pointA = View.PointFromScreen(new Point(0, 0));
            }
            else
            {
                System.Windows.Forms.Cursor.Position = _originalPosition;
            }
        }

        /// <summary>
        /// Switches the main control to the game view and then activates the game, through
        /// ThreadUtil.InvokeIfNecessary.
        /// </summary>
        public void ActivateGame()
        {
            ThreadUtil.InvokeIfNecessary(() =>
            {
                App.UnityContainer.Resolve<MainControlViewModel>()?.SetGameViewCommand();
                GameService?.ActivateGame();
            });
        }

        /// <summary>
        /// Brings the airspace window to the foreground. With selectChatBox false the game is
        /// activated first. With true, the foreground window's thread input is attached to the
        /// airspace window's thread before FocusChatBox runs, so focus can move to the text box.
        /// Keyboard focus then goes to the airspace handle. Nothing happens until the main control
        /// view and its airspace window exist, and exceptions are swallowed.
        /// </summary>
        public void ActivateUi(bool selectChatBox = false)
        {
            try
            {
                ThreadUtil.InvokeIfNecessary(() =>
                {
                    // Kind of timing issue
                    if (_mainControlVm == null)
                    {
                        _mainControlVm = App.UnityContainer.Resolve<MainControlViewModel>();
                    }
                    if (_mainControlVm?.View != null)
                    {
                        if (_mainControlVm?.View?.AirspaceView?.AirspaceWindow != null)
                        {
                            var airspaceWindow = _mainControlVm.View.AirspaceView.AirspaceWindow;
                            // The handle is read once and cached; a zero result is retried on the
                            // next call.
                            if (_airspaceHandle == nint.Zero)
                            {
                                _airspaceHandle = new WindowInteropHelper(airspaceWindow).Handle;
                            }
                            if (_airspaceHandle != nint.Zero)
                            {
                                if (!selectChatBox)
                                {
                                    TestChatMessage(nameof(ActivateGame));
                                    GameService.ActivateGame();
                                }
                                TestChatMessage(nameof(CommonWindowUtil.SetForegroundWindow));
                                CommonWindowUtil.SetForegroundWindow(_airspaceHandle);
                                if (selectChatBox)
                                {
                                    var foregroundThreadId = CommonWindowUtil.GetWindowThreadProcessId(CommonWindowUtil.GetForegroundWindow(), nint.Zero);
                                    var airspaceThreadId = CommonWindowUtil.GetWindowThreadProcessId(new WindowInteropHelper(airspaceWindow).Handle, nint.Zero);
                                    CommonWindowUtil.AttachThreadInput(foregroundThreadId, airspaceThreadId, true);
                                    TestChatMessage($"""{nameof(FocusChatBox)} {foregroundThreadId} {airspaceThreadId}""");
                                    FocusChatBox();
                                }
                                CommonWindowUtil.SetFocus(_airspaceHandle);
                            }
                        }
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets logical focus, keyboard focus and the focus scope's focused element, so the text
        /// box holds focus in every sense WPF tracks.
        /// </summary>
        public void FocusChatBox()
        {
            View.ChatTextBox.Focus();
            Keyboard.Focus(View.ChatTextBox);
            FocusManager.SetFocusedElement(View.ChatTextBox, View);
        }

        /// <summary>
        /// Leaves chat without sending. It runs the same last three steps as the end of
        /// CmdSendMessageCommand.
        /// </summary>
        public async Task CmdEscapeCommand()
        {
            IsChatSelected = false;
            ActivateUi();
            GameService.ActivateGame();
        }

        /// <summary>
        /// Builds a whisper prefix to the last user who whispered, for example "/w Alice ". With no
        /// such user it returns "/r " unchanged, which CmdSendMessageCommand reads as the signal to
        /// go on and send.
        /// </summary>
        private string HandleLastWhisper()
        {
            if (LoginService.LastWhisperer != null)
            {
                return $"/w {LoginService.LastWhisperer.Name} ";
            }
            return "/r ";
        }

        /// <summary>
        /// Clamps at 0, so the selection never moves above the first entry.
        /// </summary>
        public async Task CmdPreviousOnlineUserCommand()
        {
            SelectedUserIndex = Math.Max(0, SelectedUserIndex - 1);
        }

        /// <summary>
        /// The upper clamp uses the number of items the filtered view yields, counted by
        /// enumerating it.
        /// </summary>
        public async Task CmdNextSelectedUserCommand()
        {
            SelectedUserIndex = Math.Min(OnlineUserViewSource.View.OfType<object>().Count(), SelectedUserIndex + 1);
        }

        /// <summary>
        /// Sends the typed line and then returns focus to the game. Blank text skips sending but
        /// still clears and deactivates chat. Exceptions are logged as a warning with their message
        /// only.
        /// </summary>
        public async Task CmdSendMessageCommand()
        {
            try
            {
                var message = WhisperMessage;

                if (!string.IsNullOrWhiteSpace(message))
                {
                    // "/r " is expanded to a whisper to the last whisperer and the method returns
                    // early, leaving "/w Name " in the box for the user to finish, without
                    // clearing it or leaving chat.
                    if (message == "/r ")
                    {
                        WhisperMessage = HandleLastWhisper();
                        if (WhisperMessage != "/r ")
                        {
                            return;
                        }
                    }

                    // Each sent line is recorded; at 11 entries Skip(1) drops the oldest, keeping
                    // the newest 10.
                    PreviousMessages.Add(message);
                    if (PreviousMessages.Count > 10)
                    {
                        PreviousMessages = PreviousMessages.Skip(PreviousMessages.Count - 10).ToList();
                    }

                    // A line matching the join pattern is sent as a command. Every other line is
                    // sent as a message on the channel chosen below.
                    var joinParsed = ChatService.joinPattern?.Match(message);
                    var defaultChannel = ChatService.DefaultChannel;
                    var chatMessage = ChatService.GetChatMessage(message, defaultChannel);
                    if (joinParsed != null && joinParsed.Success)
                    {
                        ChatService.SendCommand(chatMessage);
                    }
                    else
                    {
                        // 일반 채팅을 입력했을 경우

                        if (!message.StartsWith("/"))
                        {
                            // Plain text without a slash takes its message type and channel from
                            // the current ChatMode. Slash commands keep what GetChatMessage
                            // produced.
                            switch (ChatMode)
                            {
                                case EChatMode.Say:
                                    chatMessage.MessageType = EChatMessageType.SayRegular;
                                    defaultChannel = ChatService?.DefaultChannel;
                                    break;

                                case EChatMode.Broad:
                                    chatMessage.MessageType = EChatMessageType.Broad;
                                    defaultChannel = ChatService?.DefaultChannel;
                                    break;

                                case EChatMode.Group:
                                    chatMessage.MessageType = EChatMessageType.GroupRegular;
                                    defaultChannel = ChatService?.GroupChannel;
                                    break;

                                case EChatMode.Stream:
                                    chatMessage.MessageType = EChatMessageType.GlobalRegular;
                                    defaultChannel = ChatService?.StreamChannel;
                                    break;
                            }
                        }
                        // A message whose target is the user's own id is not sent.
                        if (chatMessage != null && chatMessage.TargetId != LoginService.MyUser.UserId)
                        {
                            ChatService.SendMessage(chatMessage, defaultChannel);
                        }
                    }
                }
                // Runs the same hand-back as CmdEscapeCommand, so the chat box is emptied and the
                // game regains focus after each send.
                WhisperMessage = string.Empty;
                IsChatSelected = false;
                ActivateUi();
                GameService.ActivateGame();
            }
            catch (Exception e)
            {
                _log?.Warn(e.Message);
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
        }

        public void OnSizeChanged()
        {
            TryUpdateSizeAndLocation();
        }

        /// <summary>
        /// While the game is still starting, its main window is passed to ShowWindow once it has a
        /// handle. Afterwards the embedded window is resized to the host. Errors, such as a missing
        /// process, are swallowed because this runs on every size and location change.
        /// </summary>
        private void TryUpdateSizeAndLocation()
        {
            try
            {
                if (GameService.IsStartingGame)
                {
                    nint windowHandle = GameService.Process.MainWindowHandle;
                    if (windowHandle != nint.Zero)
                    {
                        NativeMethods.ShowWindow(windowHandle, 0);
                    }
                }
                else
                {
                    GameService.ResizeEmbeddedApp(GameService.Process, false);
                }
            }
            catch (Exception)
            {
            }
        }

        public void OnLocationChanged()
        {
            TryUpdateSizeAndLocation();
        }

        /// <summary>
        /// Fills in a whisper to the picked user, then puts the caret at the end of the text box.
        /// With force, or when the text starts with "/w", the text becomes "/w Name ".
        /// </summary>
        public void SetWhisper(UserItemModel user, TextBox textBox, bool force = false)
        {
            try
            {
                if (user != null)
                {
                    if (force || WhisperMessage.StartsWith("/w"))
                    {
                        // The target id is set before the text. "/w Name " splits into three
                        // parts, so the whisper list hides and the id is not cleared again by the
                        // WhisperMessage setter.
                        WhisperTargetUserId = user.UserId;
                        WhisperMessage = $"/w {user.Name} ";
                    }
                    else
                    {
                        // Otherwise the last "@word" is replaced by the name. "hi @bo" with user
                        // Bob becomes "hi Bob ", which has no "@" left, so the list hides.
                        var tmp = Regex.Split(WhisperMessage, "@(\\w+)");
                        if (tmp.Length > 1)
                        {
                            WhisperMessage = WhisperMessage.Replace("@" + tmp.LastOrDefault(o => !string.IsNullOrWhiteSpace(o)), $"{user.Name} ");
                        }
                    }
                }
                if (textBox != null)
                {
                    Keyboard.Focus(textBox);
                    textBox.SelectionStart = textBox.Text.Length;
                    textBox.SelectionLength = 0;
                }
            }
            catch (Exception e)
            {
                _log?.Warn(e.Message);
            }
        }

        /// <summary>
        /// Accepts users who are online, are not the current user, and whose names contain the
        /// filter text in any case. A blank filter accepts all such users. Items that are not
        /// UserItemModel keep the default Accepted value.
        /// </summary>
        private void OnlineUserViewSourceOnFilter(object sender, FilterEventArgs e)
        {
            var user = e.Item as UserItemModel;
            if (user != null)
            {
                e.Accepted = user.IsOnline && !user.IsMyUser && (string.IsNullOrWhiteSpace(OnlineUserFilterText) || user.Name.Contains(OnlineUserFilterText, StringComparison.InvariantCultureIgnoreCase));
            }
        }
    }
}

/*
 * Turns the chat text box's input into chat actions. Keystrokes arrive through a PreviewKeyDown
 * handler that is hooked when ChatTextBox is assigned. Typed text flows through WhisperMessage,
 * which decides whether the user-candidate list shows and feeds its filter text to
 * OnlineUserViewSource. Picking a candidate rewrites the view's text into a whisper or replaces
 * the last @-token with the name. Sending reads the text from the bound ChatView, routes it
 * through ChatService as a command or a message, then clears the view's text. Clicked chat objects
 * are dispatched by their action to SubscriptionService or to the current draft view model.
 */
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Replay;
using Welrenia.Avalon.Communication.DataObject.SignalR;
using log4net;
using Newtonsoft.Json;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Welrenia.Avalon.Client.View.Chat;

/// <summary>
/// Backs the chat input. It handles whisper targets picked from the filtered online-user list,
/// @-mention completion, channel selection and clickable chat actions. The home and draft chat
/// views each get their own instance (IMultiView), since each holds its own text box and view.
/// </summary>
public class ChatViewModel : INotifyPropertyChanged, IMultiView
{
#region Private Fields

	private readonly LoginService _loginService;

#endregion

#region Other

	/// <summary>
	/// Logger named after the declaring type; only the send and key-handling paths write warnings
	/// to it.
	/// </summary>
	private readonly ILog _log = LogManager.GetLogger(
		MethodBase.GetCurrentMethod().DeclaringType);

#endregion

	/// <summary>
	/// Each command is built lazily on first read and cached, so bindings and later reads get the
	/// same instance.
	/// </summary>
	public DelegateCommand<object> AutoScroll => this._autoScrollCommand ?? (this._autoScrollCommand = new DelegateCommand<object>(async delegate(object o)
	{
		await this.CmdAutoScroll(o);
	}));

	public ObservableCollection<ChatChannelItemModel> ChatChannels
	{
		get
		{
			return this._chatChannels;
		}
		set
		{
			if (object.Equals(value, this._chatChannels))
			{
				return;
			}
			this._chatChannels = value;
			this.OnPropertyChanged("ChatChannels");
		}
	}

	public ChatService ChatService { get; set; }

	public TextBox ChatTextBox
	{
		get
		{
			return this._chatTextBox;
		}
		set
		{
			if (object.Equals(value, this._chatTextBox))
			{
				return;
			}
			// The old box is unhooked before the new one is hooked, so a replaced box stops
			// driving this model and a box assigned again is not hooked twice.
			if (this._chatTextBox != null)
			{
				this._chatTextBox.PreviewKeyDown -= this.ChatBox_OnPreviewKeyDown;
			}
			this._chatTextBox = value;
			if (this._chatTextBox != null)
			{
				this._chatTextBox.PreviewKeyDown += this.ChatBox_OnPreviewKeyDown;
			}
			this.OnPropertyChanged("ChatTextBox");
		}
	}

	public DelegateCommand<object> HandleCustomChatObjectCommand
	{
		get
		{
			return this._handleCustomChatObjectCommand ?? (this._handleCustomChatObjectCommand = new DelegateCommand<object>(async delegate(object o)
			{
				await this.CmdHandleCustomChatObjectCommand(o);
			}));
		}
	}

	public bool IsChatAutoScrolling
	{
		get
		{
			return this._isChatAutoScrolling;
		}
		set
		{
			if (value == this._isChatAutoScrolling)
			{
				return;
			}
			this._isChatAutoScrolling = value;
			this.OnPropertyChanged("IsChatAutoScrolling");
		}
	}

	public bool IsWhisperListVisible
	{
		get
		{
			return this._isWhisperListVisible;
		}
		set
		{
			if (value == this._isWhisperListVisible)
			{
				return;
			}
			this._isWhisperListVisible = value;
			this.OnPropertyChanged("IsWhisperListVisible");
		}
	}

	public DelegateCommand NextSelectedUserCommand => this._nextSelectedUserCommand ?? (this._nextSelectedUserCommand = new DelegateCommand(async delegate
	{
		await this.CmdNextSelectedUserCommand();
	}));

	public string OnlineUserFilterText
	{
		get
		{
			return this._onlineUserFilterText;
		}
		set
		{
			if (value == this._onlineUserFilterText)
			{
				return;
			}
			// Refresh re-runs OnlineUserViewSourceOnFilter over the user list, and the index goes
			// back to 0 so the highlight starts at the first candidate of the new filtered list.
			this._onlineUserFilterText = value;
			this.OnPropertyChanged("OnlineUserFilterText");
			this.OnlineUserViewSource.View.Refresh();
			this.SelectedUserIndex = 0;
		}
	}

	/// <summary>
	/// Source, filter and sort are set in the constructor; the shared GroupService user collection
	/// is the source for every instance.
	/// </summary>
	public CollectionViewSource OnlineUserViewSource { get; set; } = new CollectionViewSource();

	public DelegateCommand PreviousOnlineUserCommand => this._previousOnlineUserCommand ?? (this._previousOnlineUserCommand = new DelegateCommand(async delegate
	{
		await this.CmdPreviousOnlineUserCommand();
	}));

	public DelegateCommand<object> SelectChatChannelCommand => this._selectChatChannelCommand ?? (this._selectChatChannelCommand = new DelegateCommand<object>(async delegate(object o)
	{
		await this.CmdSelectChatChannelCommand(o);
	}));

	public ChatChannelItemModel SelectedChannel
	{
		get
		{
			return this._selectedChannel;
		}
		set
		{
			if (object.Equals(value, this._selectedChannel))
			{
				return;
			}
			this._selectedChannel = value;
			this.OnPropertyChanged("SelectedChannel");
		}
	}

	public UserItemModel SelectedUser
	{
		get
		{
			return this._selectedUser;
		}
		set
		{
			if (object.Equals(value, this._selectedUser))
			{
				return;
			}
			this._selectedUser = value;
			this.OnPropertyChanged("SelectedUser");
		}
	}

	public int SelectedUserIndex
	{
		get
		{
			return this._selectedUserIndex;
		}
		set
		{
			if (value == this._selectedUserIndex)
			{
				return;
			}
			this._selectedUserIndex = value;
			this.OnPropertyChanged("SelectedUserIndex");
		}
	}

	public UserItemModel SelectedWhisperUser
	{
		get
		{
			return this._selectedWhisperUser;
		}
		set
		{
			if (object.Equals(value, this._selectedWhisperUser))
			{
				return;
			}
			this._selectedWhisperUser = value;
			this.OnPropertyChanged("SelectedWhisperUser");
			// Keeps the candidate picked with the arrow keys visible in the list box; a null pick
			// does not scroll.
			if (value != null)
			{
				this.View?.WhisperUserListBox?.ScrollIntoView(value);
			}
		}
	}

	public DelegateCommand<object> SendMessageCommand => this._sendMessageCommand ?? (this._sendMessageCommand = new DelegateCommand<object>(async delegate(object o)
	{
		await this.CmdSendMessageCommand(o);
	}));

	public DelegateCommand SetSelectedListBoxUserWhisperCommand => this._setSelectedListBoxUserWhisperCommand ?? (this._setSelectedListBoxUserWhisperCommand = new DelegateCommand(async delegate
	{
		await this.CmdSetSelectedListBoxUserWhisperCommand();
	}));

	public SubscriptionService SubscriptionService { get; }

	public ChatView View { get; set; }

	public string WhisperMessage
	{
		get
		{
			return this._whisperMessage;
		}
		set
		{
			// Blank text drops the whisper target before the equality check, so clearing the box
			// always forgets the target even if the stored text was already blank.
			if (string.IsNullOrWhiteSpace(value))
			{
				this.WhisperUserId = Guid.Empty;
			}
			if (value == this._whisperMessage)
			{
				return;
			}
			// Typing exactly "/r " becomes "/w <last whisperer> " when a last whisperer is known;
			// otherwise it stays "/r ".
			if (value == "/r ")
			{
				value = this.HandleLastWhisper();
			}
			this._whisperMessage = value;
			ChatView view = this.View;
			if (view != null)
			{
				view.WhisperMessage = value;
			}
			// While a name is still being typed in a /w or @ token no target is chosen yet, so the
			// stored target id is reset.
			this.IsWhisperListVisible = this.HandleIsWhisperListVisible(value);
			if (this.IsWhisperListVisible)
			{
				this.WhisperUserId = Guid.Empty;
			}
			this.OnPropertyChanged("WhisperMessage");
		}
	}

	/// <summary>
	/// Target id passed to ChatService.GetChatMessage on send; SetWhisper sets it when a candidate
	/// is picked.
	/// </summary>
	public Guid WhisperUserId
	{
		get
		{
			return this._whisperUserId;
		}
		set
		{
			if (value.Equals(this._whisperUserId))
			{
				return;
			}
			this._whisperUserId = value;
			this.OnPropertyChanged("WhisperUserId");
		}
	}

	public ChatViewModel(LoginService loginService, ChatService chatService, SubscriptionService subscriptionService)
	{
		this.OnlineUserViewSource.Source = GroupService.Instance.Users;
		this.OnlineUserViewSource.Filter += this.OnlineUserViewSourceOnFilter;
		// Candidates are listed by Name in ascending order.
		this.OnlineUserViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
		this.ChatService = chatService;
		this.SubscriptionService = subscriptionService;
		this._loginService = loginService;
	}

	public async Task CmdSetSelectedListBoxUserWhisperCommand()
	{
		// The same pick as Tab or Enter while the candidate list shows.
		this.SetWhisper(this.SelectedWhisperUser, this.ChatTextBox);
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private bool HandleIsWhisperListVisible(string str)
	{
		if (str != null)
		{
			if (!str.StartsWith("/w"))
			{
				string[] array = Regex.Split(str, "@(\\w+)");
				if (array.Length > 1)
				{
					this.OnlineUserFilterText = array.LastOrDefault((string o) => !string.IsNullOrWhiteSpace(o));
					return true;
				}
			}
			else
			{
				string[] array2 = str.Split(" ");
				if (array2.Length == 2)
				{
					this.OnlineUserFilterText = array2.ElementAtOrDefault(1);
					return true;
				}
			}
		}
		this.OnlineUserFilterText = string.Empty;
		return false;
	}

	public async Task CmdPreviousOnlineUserCommand()
	{
		// Moving up stops at index 0.
		this.SelectedUserIndex = Math.Max(0, this.SelectedUserIndex - 1);
	}

	public async Task CmdNextSelectedUserCommand()
	{
		// Moving down is capped at the count of items the filtered view currently holds.
		this.SelectedUserIndex = Math.Min(this.OnlineUserViewSource.View.OfType<object>().Count(), this.SelectedUserIndex + 1);
	}

	/// <summary>
	/// This method is called when an custom chat object is clicked. Allows to interact with the game via chat command buttons.
	/// </summary>
	public async Task CmdHandleCustomChatObjectCommand(object obj)
	{
		try
		{
			// Only chat message items carry an action; any other argument does nothing.
			ChatMessageItemModel chatObject = obj as ChatMessageItemModel;
			if (chatObject != null)
			{
				ChatMessageObject msg = chatObject.UniqueChatObject;

				if (msg != null)
				{
					switch (msg.Action)
					{
						// The link is in CustomData. As with the web popup's external link, only an
						// absolute http or https link goes to the browser.
						case EChatMessageAction.OpenLink:
							if (Uri.TryCreate(msg.CustomData ?? "", UriKind.Absolute, out var link)
								&& (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
								Process.Start(new ProcessStartInfo(link.AbsoluteUri) { UseShellExecute = true, Verb = "open" });
							break;
						case EChatMessageAction.LobbyInvite:
							await this.SubscriptionService.TryHandleJoinLobby(msg.UniqueId);
							break;
						case EChatMessageAction.OpenProfile:
							// The profile is looked up by matching the message's UniqueId against
							// the shared user list.
							await this.SubscriptionService.LoadProfileMatchHistory(0, GroupService.Instance.Users.FirstOrDefault(o => o.UserId == msg.UniqueId));
							break;
						case EChatMessageAction.OpenScoreboard:
							// The scoreboard is loaded by the message's Id rather than by a user.
							await this.SubscriptionService.LoadProfileMatchHistory(msg.Id);
							break;
						case EChatMessageAction.DraftSuggestPick:
							// Suggested picks go to the static current draft view model, not to
							// this instance.
							DraftViewModel.CurrentDraftViewModel.HandleClickUniqueChat(msg);
							break;
						case EChatMessageAction.ReplaySuggest:
							// CustomData is read as JSON with settings that ignore serializer
							// errors; a spectate command is sent only when a non-null object comes
							// back.
							SendSpectateCommand spectateCommand = JsonConvert.DeserializeObject<SendSpectateCommand>(
								chatObject.UniqueChatObject.CustomData, ConfigManager.IgnoreSerializerErrorSettings
							);

							if (spectateCommand != null)
							{
								this.SubscriptionService.OnSpectateCommand(spectateCommand);
							}

							break;
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}

	public async Task CmdSendMessageCommand(object obj)
	{
		try
		{
			// The text is read from the view, not from the WhisperMessage field of this model.
			var msg = this.View.WhisperMessage;

			if (string.IsNullOrWhiteSpace(msg))
			{
				return;
			}

			// A match of ChatService's join pattern sends the text as a command instead of a chat
			// message; a null pattern means nothing is sent as a command.
			var regex = this.ChatService.joinPattern?.Match(msg);

			// The channel comes from the current home view model, while the plain-message path
			// below passes this instance's SelectedChannel.
			ChatMessageItemModel chatMessage = this.ChatService.GetChatMessage(msg,
				HomeViewModel.CurrentHomeViewModel?.SelectedChannel, this.WhisperUserId);

			if (regex != null && regex.Success)
			{
				this.ChatService.SendCommand(chatMessage);
			}
			else if (chatMessage.TargetId != this._loginService.MyUser.UserId)
			{
				this.ChatService.SendMessage(chatMessage, SelectedChannel);
			}
		}
		catch (Exception e)
		{
			this._log?.Warn(e);
		}

		// Reached after a send or a logged exception; the blank-text return above leaves the text
		// in place.
		this.View.WhisperMessage = string.Empty;
	}

	public async Task CmdAutoScroll(object obj)
	{
		// Any argument that is not a ScrollViewer is ignored.
		ScrollViewer scrollViewer = obj as ScrollViewer;
		if (scrollViewer != null)
		{
			this.IsChatAutoScrolling = true;
			scrollViewer.ScrollToEnd();
		}
	}

	private string HandleLastWhisper()
	{
		// Returning "/r " unchanged keeps the typed text as it was when no one has whispered yet.
		return _loginService.LastWhisperer != null ? $"/w {_loginService.LastWhisperer.Name} " : "/r ";
	}

	public async Task CmdSelectChatChannelCommand(object obj)
	{
		ChatChannelItemModel chatChannel = obj as ChatChannelItemModel;
		if (chatChannel != null)
		{
			// The selection goes to the view's SelectedChannel, not to this model's
			// SelectedChannel property.
			this.View.SelectedChannel = chatChannel;
		}
	}

	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
	{
		// Returns false and raises nothing when the value is equal by the type's default comparer.
		if (EqualityComparer<T>.Default.Equals(field, value))
			return false;

		field = value;
		this.OnPropertyChanged(propertyName);
		return true;
	}

#region Methods

	public void SetWhisper(UserItemModel user, TextBox textBox, bool force = false)
	{
		if (user != null)
		{
			// With force, or text already starting with "/w", the user becomes the whisper target
			// and the text becomes "/w Name ".
			if (force || this.View.WhisperMessage.StartsWith("/w"))
			{
				this.WhisperUserId = user.UserId;
				this.View.WhisperMessage = "/w " + user.Name + " ";
			}
			else
			{
				// Otherwise the last @-token is swapped for the name: "hi @ma" with user "Mark"
				// becomes "hi Mark ". Replace swaps every occurrence of that token, not only the
				// last one.
				var regex = Regex.Split(this.View.WhisperMessage, "@(\\w+)");
				if (regex.Length > 1)
				{
					var last = regex.LastOrDefault(o => !string.IsNullOrWhiteSpace(o));
					this.View.WhisperMessage = this.View.WhisperMessage.Replace($"@{last}", $"{user.Name} ");
				}
			}
		}

		if (textBox != null)
		{
			// Focus returns to the box with the caret at the end of the text, even when no user
			// was given.
			Keyboard.Focus(textBox);

			textBox.SelectionStart = textBox.Text.Length;
			textBox.SelectionLength = 0;
		}
	}

	/// <summary>
	/// The handler is async void, so exceptions are caught and logged here instead of reaching the
	/// dispatcher.
	/// </summary>
	private async void ChatBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
	{
		try
		{
			switch (e.Key)
			{
				case Key.Tab:
				case Key.Enter:
					if (IsWhisperListVisible)
					{
						// Marked handled so that Tab or Enter only picks a candidate and does not
						// also reach the text box.
						e.Handled = true;
						var selectedWhisperUser = SelectedWhisperUser;
						SetWhisper(selectedWhisperUser, ChatTextBox);
					}
					else if (e.Key == Key.Enter)
					{
						// With no candidate list showing, Enter sends the message.
						await this.CmdSendMessageCommand(null);
					}

					break;
				case Key.Down:
					if (IsWhisperListVisible)
					{
						// Up and Down move the candidate highlight only while the list shows;
						// otherwise the box handles them normally.
						e.Handled = true;
						await this.CmdNextSelectedUserCommand();
					}

					break;
				case Key.Up:
					if (IsWhisperListVisible)
					{
						e.Handled = true;
						await this.CmdPreviousOnlineUserCommand();
					}

					break;
			}
		}
		catch (Exception ex)
		{
			this._log?.Warn(ex);
		}
	}

	private void OnlineUserViewSourceOnFilter(object sender, FilterEventArgs e)
	{
		// Accepts online users other than the current one whose name contains the filter text,
		// ignoring case; a blank filter accepts all of them. Items that are not users keep the
		// default acceptance.
		if (e.Item is UserItemModel userItemModel)
			e.Accepted = userItemModel.IsOnline
			             && !userItemModel.IsMyUser
			             && (string.IsNullOrWhiteSpace(this.OnlineUserFilterText) ||
			                 userItemModel.Name.Contains(this.OnlineUserFilterText,
				                 StringComparison.InvariantCultureIgnoreCase));
	}

#endregion

#region Private Fields

	private DelegateCommand<object> _autoScrollCommand;

	private ObservableCollection<ChatChannelItemModel> _chatChannels = new ObservableCollection<ChatChannelItemModel>();

	private TextBox _chatTextBox;

	private DelegateCommand<object> _handleCustomChatObjectCommand;

	/// <summary>
	/// Auto-scrolling starts switched on.
	/// </summary>
	private bool _isChatAutoScrolling = true;

	private bool _isWhisperListVisible;

	private DelegateCommand _nextSelectedUserCommand;

	private string _onlineUserFilterText;

	private DelegateCommand _previousOnlineUserCommand;

	private DelegateCommand<object> _selectChatChannelCommand;

	private ChatChannelItemModel _selectedChannel;

	private UserItemModel _selectedUser;

	private int _selectedUserIndex;

	private UserItemModel _selectedWhisperUser;

	private DelegateCommand<object> _sendMessageCommand;

	private DelegateCommand _setSelectedListBoxUserWhisperCommand;

	private string _whisperMessage;

	private Guid _whisperUserId;

#endregion
}

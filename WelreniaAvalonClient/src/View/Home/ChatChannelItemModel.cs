using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Welrenia.Avalon.Client.Services;

namespace Welrenia.Avalon.Client.View.Home
{
    /// <summary>
    /// One chat tab. HomeViewModel builds it from the hub's AvalonChatChannel, so the channel
    /// members keep that class's names. A whisper channel's ChannelId is the other user's id.
    /// </summary>
    public class ChatChannelItemModel : INotifyPropertyChanged
    {
        private Guid _channelId;
        private string _channelName;
        private ObservableCollection<ChatMessageItemModel> _chatMessages = new();
        private bool _isAllChat;
        private bool _isFixedChannel;
        private bool _isWhisperChannel;
        private int _unreadMessages;
        private ObservableCollection<ChatUserCompositeItemModel> _users = new();

        public Guid ChannelId
        {
            get => _channelId;
            set
            {
                if (value == _channelId) return;
                _channelId = value;
                OnPropertyChanged();
            }
        }

        public string ChannelName
        {
            get => _channelName;
            set
            {
                if (value == _channelName) return;
                _channelName = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<ChatMessageItemModel> ChatMessages
        {
            get => _chatMessages;
            set
            {
                if (Equals(value, _chatMessages)) return;
                _chatMessages = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Messages));
                UpdateUnread();
            }
        }

        /// <summary>
        /// When true, the messages of this channel are also added to every other channel.
        /// </summary>
        public bool IsAllChat
        {
            get => _isAllChat;
            set
            {
                if (value == _isAllChat) return;
                _isAllChat = value;
                OnPropertyChanged();
            }
        }

        public bool IsFixedChannel
        {
            get => _isFixedChannel;
            set
            {
                if (value == _isFixedChannel) return;
                _isFixedChannel = value;
                OnPropertyChanged();
            }
        }

        public bool IsWhisperChannel
        {
            get => _isWhisperChannel;
            set
            {
                if (value == _isWhisperChannel) return;
                _isWhisperChannel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The name the chat tab template binds to.
        /// </summary>
        public ObservableCollection<ChatMessageItemModel> Messages => ChatMessages;

        public int UnreadMessages
        {
            get => _unreadMessages;
            set
            {
                if (value == _unreadMessages) return;
                _unreadMessages = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<ChatUserCompositeItemModel> Users
        {
            get => _users;
            set
            {
                if (Equals(value, _users)) return;
                _users = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves the channel on the server. The tab is removed when the server's LeaveChannel event
        /// comes back.
        /// </summary>
        public async Task CmdCloseChannel()
        {
            await ChatService.Instance.LeaveChannel(this);
        }

        /// <summary>
        /// Recounts the messages of this channel still marked unread.
        /// </summary>
        public void UpdateUnread()
        {
            UnreadMessages = ChatMessages?.Count(o => o.IsUnread) ?? 0;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

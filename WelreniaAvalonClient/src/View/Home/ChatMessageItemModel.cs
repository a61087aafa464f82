using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Communication.DataObject.SignalR;

namespace Welrenia.Avalon.Client.View.Home
{
    /// <summary>
    /// A chat line as the chat views show it. Hub messages are copied in with ConvertTo, so the
    /// members of IChatMessageItemModel keep the names of AvalonChatMessage.
    /// </summary>
    public class ChatMessageItemModel : IChatMessageItemModel, INotifyPropertyChanged
    {
        private bool _isUnread;
        private bool _isVisible;
        private string _message;
        private EChatMessageType _messageType;
        private Guid _targetId;
        private ChatMessageObject _uniqueChatObject;

        public string Channel { get; set; }

        public Guid ChannelId { get; set; }

        public bool IsReturnMessage { get; set; }

        public bool IsSentFromGame { get; set; }

        public bool IsUnread
        {
            get => _isUnread;
            set
            {
                if (value == _isUnread) return;
                _isUnread = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set once the line has been shown. An unread line shown for the first time counts as
        /// read, which lowers LoginService.UnreadMessages and the channels' counts.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (value == _isVisible) return;
                _isVisible = value;
                OnPropertyChanged();

                if (value && IsUnread)
                {
                    IsUnread = false;
                    LoginService.Instance?.DecrementUnreadMessages();
                }
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (value == _message) return;
                _message = value;
                OnPropertyChanged();
            }
        }

        public EChatMessageType MessageType
        {
            get => _messageType;
            set
            {
                if (value == _messageType) return;
                _messageType = value;
                OnPropertyChanged();
            }
        }

        public string OverrideUser { get; set; }

        public Guid TargetId
        {
            get => _targetId;
            set
            {
                if (value == _targetId) return;
                _targetId = value;
                OnPropertyChanged();
            }
        }

        public ChatMessageObject UniqueChatObject
        {
            get => _uniqueChatObject;
            set
            {
                if (Equals(value, _uniqueChatObject)) return;
                _uniqueChatObject = value;
                OnPropertyChanged();
            }
        }

        public Guid UserId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

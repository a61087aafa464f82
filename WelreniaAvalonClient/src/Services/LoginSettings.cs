/*
 * Holds the login screen's bindable options: the test-login and test-mode switches, remember-me,
 * recent user names and the saved account list with its current selection. Each setter raises
 * PropertyChanged only when the value really changes. The selection setter also raises the avatar
 * URL and availability flag that are computed from it. UpdateValues re-raises the list and
 * selection notifications through ThreadUtil.InvokeIfNecessary, and LoginUser is a separate plain
 * holder of credentials and profile data for IClientUser.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Newtonsoft.Json.Linq;

namespace Welrenia.Avalon.Client.Services
{
    public class LoginSettings : INotifyPropertyChanged
    {
        private bool _isTestLogin;
        private bool _isTestModeVisible;
        private bool _rememberMe;
        private DiscordUserItemModel _selectedDiscordUser;

        public ObservableCollection<DiscordUserItemModel> DiscordUsers
        {
            get => _discordUsers;
            set
            {
                if (Equals(value, _discordUsers)) return;
                _discordUsers = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// LoginService reads this flag to send every request to the loopback host.
        /// </summary>
        public bool IsTestLogin
        {
            get => _isTestLogin;
            set
            {
                if (value == _isTestLogin) return;
                _isTestLogin = value;
                OnPropertyChanged();
            }
        }

        public bool IsTestModeVisible
        {
            get => _isTestModeVisible;
            set
            {
                if (value == _isTestModeVisible) return;
                _isTestModeVisible = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<string> RecentUsernames
        {
            get => _recentUsernames;
            set
            {
                if (Equals(value, _recentUsernames)) return;
                _recentUsernames = value;
                OnPropertyChanged();
            }
        }

        public bool RememberMe
        {
            get => _rememberMe;
            set
            {
                if (value == _rememberMe) return;
                _rememberMe = value;
                OnPropertyChanged();
            }
        }

        public DiscordUserItemModel SelectedDiscordUser
        {
            get => _selectedDiscordUser;
            set
            {
                if (Equals(value, _selectedDiscordUser)) return;
                // The selection stands in the list in place of the entry with the same Id, so the
                // saved-logins list can select a loaded or refreshed login.
                var index = value == null ? -1 : _discordUsers.IndexOf(_discordUsers.FirstOrDefault(o => o.Id == value.Id));
                if (index >= 0 && !ReferenceEquals(_discordUsers[index], value)) _discordUsers[index] = value;
                _selectedDiscordUser = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DiscordAvatarUrl));
                OnPropertyChanged(nameof(IsDiscordUserAvailable));
            }
        }

        /// <summary>
        /// Built from the selected user's Id and Avatar; with no selection both path segments are
        /// empty, so the URL only means something while IsDiscordUserAvailable is true.
        /// </summary>
        public string DiscordAvatarUrl => $"https://cdn.discordapp.com/avatars/{SelectedDiscordUser?.Id}/{SelectedDiscordUser?.Avatar}.png?size=60";
        public bool IsDiscordUserAvailable => SelectedDiscordUser != null;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Both lists start empty, so SelectedDiscordUser can search the list before one has been
        /// assigned.
        /// </summary>
        private ObservableCollection<DiscordUserItemModel> _discordUsers = new();
        private ObservableCollection<string> _recentUsernames = new();

        public void UpdateValues()
        {
            // The lambda only raises notifications and awaits nothing; the values themselves are
            // not changed.
            ThreadUtil.InvokeIfNecessary(async () =>
            {
                OnPropertyChanged(nameof(DiscordUsers));
                OnPropertyChanged(nameof(SelectedDiscordUser));
                OnPropertyChanged(nameof(IsDiscordUserAvailable));
            });
        }
    }

    /// <summary>
    /// Plain data holder implementing IClientUser; every member is an auto-property with no
    /// validation.
    /// </summary>
    public class LoginUser : IClientUser
    {
        public string Token { get; set; }
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public Guid UserId { get; set; }
        public string ProfileImage { get; set; }
    }
}

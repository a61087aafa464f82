/*
 * Represents a lobby as lists of user ids (members, invited, blue, red) and exposes them as
 * UserItemModel collections. It does this by looking up each id in GroupService.Instance.Users.
 * The projections are rebuilt on every read, so each list setter raises PropertyChanged for the
 * projections that depend on it. Ids with no matching user become null entries. UpdateValues asks
 * every member, invited and removed user model to refresh its own fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Character;
using System.Collections.ObjectModel;

namespace Welrenia.Avalon.Client.View.Home
{
    public class LobbyItemModel : RalvoZa.Controllers.Lobby.Lobby.ILobby, INotifyPropertyChanged
    {
        private bool _isEditingSettings;
        /// <summary>
        /// A new collection is built on each read. OrderByDescending on the owner flag puts the
        /// lobby owner first, and because the sort is stable everyone else keeps list order. For
        /// example, ids [A, B, C] with B as owner give [B, A, C], and null lookups sort with the
        /// non-owners.
        /// </summary>
        public ObservableCollection<UserItemModel> BlueMemberItemModels { get => new ObservableCollection<UserItemModel>(this.BlueMembers.Select(o => GroupService.Instance.Users.FirstOrDefault(u => u.UserId == o)).OrderByDescending(o => o != null && o.IsLobbyOwner)); }
        /// <summary>
        /// Compares the logged-in user's id with the owner id. The LobbyOwnerId setter raises the
        /// change for this property.
        /// </summary>
        public bool CanEdit { get => LoginService.Instance.MyUser.UserId == this.LobbyOwnerId; }
        /// <summary>
        /// Unlike the other projections, invited users are not reordered by owner.
        /// </summary>
        public ObservableCollection<UserItemModel> InvitedMemberItemModels { get => new ObservableCollection<UserItemModel>(this.InvitedMembers.Select(o => GroupService.Instance.Users.FirstOrDefault(u => u.UserId == o))); }
        public bool IsEditingSettings
        {
            get => this._isEditingSettings;
            set
            {
                if (value == this._isEditingSettings) return;
                this._isEditingSettings = value;
                this.OnPropertyChanged();
            }
        }

        public ObservableCollection<UserItemModel> MemberItemModels { get => new ObservableCollection<UserItemModel>(this.Members.Select(o => GroupService.Instance.Users.FirstOrDefault(u => u.UserId == o)).OrderByDescending(o => o != null && o.IsLobbyOwner)); }
        public ObservableCollection<UserItemModel> RedMemberItemModels { get => new ObservableCollection<UserItemModel>(this.RedMembers.Select(o => GroupService.Instance.Users.FirstOrDefault(u => u.UserId == o)).OrderByDescending(o => o != null && o.IsLobbyOwner)); }

        public ObservableCollection<UserItemModel> UnsetMemberItemModels
        {
            // Members that are in neither the red nor the blue list. For example, members [A, B,
            // C] with red [A] and blue [C] give [B]. Each Contains call is a linear scan.
            get => new ObservableCollection<UserItemModel>(this.Members.Where(o => !this.RedMembers.Contains(o) && !this.BlueMembers.Contains(o)).Select(o => GroupService.Instance.Users.FirstOrDefault(u => u.UserId == o)).OrderByDescending(o => o != null && o.IsLobbyOwner));
        }

        private RalvoZa.Controllers.Lobby.Lobby.LobbyDiscordSettings _lobbyDiscordSettings;
        public RalvoZa.Controllers.Lobby.Lobby.LobbyDiscordSettings LobbyDiscordSettings
        {
            get => this._lobbyDiscordSettings;
            set
            {
                if (Equals(value, this._lobbyDiscordSettings)) return;
                this._lobbyDiscordSettings = value;
                this.OnPropertyChanged();
            }
        }

        private Guid _lobbyId;
        public Guid LobbyId
        {
            get => this._lobbyId;
            set
            {
                if (value.Equals(this._lobbyId)) return;
                this._lobbyId = value;
                this.OnPropertyChanged();
            }
        }
        private int _lobbyName;
        public int LobbyName
        {
            get => this._lobbyName;
            set
            {
                if (value == this._lobbyName) return;
                this._lobbyName = value;
                this.OnPropertyChanged();
            }
        }
        private Guid _lobbyOwnerId;
        public Guid LobbyOwnerId
        {
            get => this._lobbyOwnerId;
            set
            {
                if (value.Equals(this._lobbyOwnerId)) return;
                this._lobbyOwnerId = value;
                this.OnPropertyChanged();
                // CanEdit depends on this id, so its change is raised here as well.
                this.OnPropertyChanged(nameof(this.CanEdit));
            }
        }

        private RalvoZa.Controllers.Lobby.Lobby.LobbySettings _lobbySettings;
        public RalvoZa.Controllers.Lobby.Lobby.LobbySettings LobbySettings
        {
            get => this._lobbySettings;
            set
            {
                if (Equals(value, this._lobbySettings)) return;
                this._lobbySettings = value;
                this.OnPropertyChanged();
            }
        }
        private List<Guid> _members = new List<Guid>();
        public List<Guid> Members
        {
            get => this._members;
            set
            {
                // List equality here is by reference, so only assigning a different list raises
                // changes. Adding to or removing from the current list in place notifies nothing.
                if (Equals(value, this._members)) return;
                this._members = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(this.MemberItemModels));
                this.OnPropertyChanged(nameof(this.UnsetMemberItemModels));
            }
        }
        private List<Guid> _invitedMembers = new List<Guid>();
        public List<Guid> InvitedMembers
        {
            get => this._invitedMembers;
            set
            {
                if (Equals(value, this._invitedMembers)) return;
                this._invitedMembers = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(this.InvitedMemberItemModels));
            }
        }

        private List<Guid> _blueMembers = new List<Guid>();
        public List<Guid> BlueMembers
        {
            get => this._blueMembers;
            set
            {
                if (Equals(value, this._blueMembers)) return;
                this._blueMembers = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(this.BlueMemberItemModels));
                // The unset projection depends on the blue, red and member lists, so each of those
                // setters raises its change.
                this.OnPropertyChanged(nameof(this.UnsetMemberItemModels));
            }
        }
        private List<Guid> _redMembers = new List<Guid>();
        public List<Guid> RedMembers
        {
            get => this._redMembers;
            set
            {
                if (Equals(value, this._redMembers)) return;
                this._redMembers = value;
                this.OnPropertyChanged(); 
                this.OnPropertyChanged(nameof(this.RedMemberItemModels));
                this.OnPropertyChanged(nameof(this.UnsetMemberItemModels));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        public void UpdateValues(List<UserItemModel> removed = null)
        {
            // A null argument is replaced by an empty list so that the Union calls below always
            // have a sequence.
            if (removed == null) removed = new List<UserItemModel>();
            ThreadUtil.InvokeIfNecessary(() =>
            {
                // Union drops duplicates by the type's default equality, so a model that appears
                // in more than one of these sequences is updated only once. Null lookups are
                // skipped.
                foreach (var o in this.MemberItemModels.Union(this.InvitedMemberItemModels).Union(removed))
                {
                    if (o != null) o.UpdateFields();
                }
            });
        }
    }
}

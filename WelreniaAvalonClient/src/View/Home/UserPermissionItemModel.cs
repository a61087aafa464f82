using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalvoZa.Controllers.Group;

namespace Welrenia.Avalon.Client.View.Home
{
    /// <summary>
    /// One EAvalonPermission and its value for a user. IsAllow and IsDeny are read from and write
    /// to Permission.
    /// </summary>
    public class UserPermissionItemModel : INotifyPropertyChanged
    {
        private string _description;
        private string _name;
        private EPermissionValue _permission;
        private EAvalonPermission _permissionType;

        public string Description
        {
            get => _description;
            set
            {
                if (value == _description) return;
                _description = value;
                OnPropertyChanged();
            }
        }

        public bool IsAllow
        {
            get => Permission == EPermissionValue.Allow;
            set
            {
                // Clearing the flag only unsets an Allow; a Deny stays.
                if (value) Permission = EPermissionValue.Allow;
                else if (IsAllow) Permission = EPermissionValue.Unset;
            }
        }

        public bool IsDeny
        {
            get => Permission == EPermissionValue.Deny;
            set
            {
                if (value) Permission = EPermissionValue.Deny;
                else if (IsDeny) Permission = EPermissionValue.Unset;
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public EPermissionValue Permission
        {
            get => _permission;
            set
            {
                if (value == _permission) return;
                _permission = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsAllow));
                OnPropertyChanged(nameof(IsDeny));
            }
        }

        public EAvalonPermission PermissionType
        {
            get => _permissionType;
            set
            {
                if (value == _permissionType) return;
                _permissionType = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

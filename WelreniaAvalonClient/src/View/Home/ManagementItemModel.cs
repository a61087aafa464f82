/*
 * Backs a user-management screen: it holds an editable user, server features, server properties
 * and per-user permissions, and tracks whether anything was edited. The constructor builds the
 * feature and permission lists by reflecting over the EAvalonFeature and EAvalonPermission enums.
 * It hooks the three item collections so that a property change on any item they hold sets
 * IsDirty. The ModifiedUser setter ties a fixed set of user property names to the same flag.
 * LoadFeatures and LoadPermissions copy server flag values onto the items, and IsDirty ignores
 * writes while IsLoading is true, so wrapping a load in IsLoading keeps it from marking the model
 * dirty.
 */
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.View.Account;
using RalvoZa.Controllers.Group;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View.Home
{
    public class ManagementUserItemModel : INotifyPropertyChanged
    {
        public ObservableCollection<LoginAccountItemModel> Accounts
        {
            get
            {
                return _accounts;
            }
            set
            {
                // Equals compares collection references here, so assigning a different collection
                // with the same items still raises a change.
                if (Equals(value, _accounts))
                    return;
                _accounts = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<LoginAccountItemModel> _accounts = new ObservableCollection<LoginAccountItemModel>();
        public ObservableCollection<ServerFeatureItemModel> Features
        {
            get
            {
                return _features;
            }
            set
            {
                if (Equals(value, _features))
                    return;
                _features = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<ServerFeatureItemModel> _features = new ObservableCollection<ServerFeatureItemModel>();
        /// <summary>
        /// These two are auto-properties that raise no change event. The constructor hooks only the
        /// collection instances created at initialization, so a collection assigned later through
        /// any of the three collection setters gets no dirty tracking from this class.
        /// </summary>
        public ObservableCollection<ServerPropertyItemModel> ServerProperties { get; set; } = new ObservableCollection<ServerPropertyItemModel>();
        public ObservableCollection<UserPermissionItemModel> UserPermissions { get; set; } = new ObservableCollection<UserPermissionItemModel>();

        public ManagementUserItemModel()
        {
            // The handlers are attached before the lists are filled, so the items added by
            // GenerateServerFeatures and GenerateUserPermissions pass through
            // UserPermissionsOnCollectionChanged as they are added and get their PropertyChanged
            // hooked.
            Features.CollectionChanged += UserPermissionsOnCollectionChanged;
            UserPermissions.CollectionChanged += UserPermissionsOnCollectionChanged;
            ServerProperties.CollectionChanged += UserPermissionsOnCollectionChanged;
            GenerateServerFeatures();
            GenerateUserPermissions();
        }
        public byte[] ImageBytes
        {
            get
            {
                return _imageBytes;
            }
            set
            {
                // Arrays compare by reference, so a new array with the same bytes still counts as
                // a change.
                if (Equals(value, _imageBytes))
                    return;
                _imageBytes = value;
                OnPropertyChanged();
            }
        }
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                // While IsLoading is true every write is dropped, including a reset to false. A
                // caller that clears IsDirty must therefore do so after IsLoading is back to
                // false.
                if (IsLoading)
                    return;
                if (value == _isDirty)
                    return;
                _isDirty = value;
                OnPropertyChanged();
            }
        }
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                if (value == _isLoading)
                    return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }
        public bool IsRoleUser
        {
            get
            {
                return _isRoleUser;
            }
            set
            {
                if (value == _isRoleUser)
                    return;
                _isRoleUser = value;
                OnPropertyChanged();
            }
        }
        public UserItemModel ModifiedUser
        {
            get
            {
                return _modifiedUser;
            }
            set
            {
                if (Equals(value, _modifiedUser))
                    return;
                // The previous user is unhooked before the new one is hooked, so edits to a
                // replaced user no longer mark this model dirty.
                if(_modifiedUser != null)
                {
                    _modifiedUser.PropertyChanged -= ConvertedUserOnPropertyChanged;
                }
                _modifiedUser = value;
                if (value != null)
                {
                    value.PropertyChanged += ConvertedUserOnPropertyChanged;
                }
                OnPropertyChanged();
            }
        }
        public UserItemModel OriginalUser
        {
            get
            {
                return _originalUser;
            }
            set
            {
                if (Equals(value, _originalUser))
                    return;
                _originalUser = value;
                OnPropertyChanged();
            }
        }
        private byte[] _imageBytes;
        private bool _isDirty;
        private bool _isLoading;
        private bool _isRoleUser;
        private UserItemModel _modifiedUser;
        private UserItemModel _originalUser;
        /// <summary>
        /// A user whose id is a key here makes the implicit conversion set IsRoleUser. The static
        /// constructor fills it with one entry.
        /// </summary>
        public static readonly Dictionary<Guid, string> ManagementRoleIds = new Dictionary<Guid, string>();
        /// <summary>
        /// Names of UserItemModel properties whose change marks the model dirty. List.Contains
        /// matches them exactly and case-sensitively.
        /// </summary>
        private static readonly List<string> TrackedUserPropertyChanges = new List<string>();

        static ManagementUserItemModel()
        {
            ManagementRoleIds.Add(new Guid("CE3A2F9D-3D1F-4390-AC4E-66FFCE92A907"), "@everybody");

            // "Description" is given as a literal rather than nameof, so it matches only when that
            // exact string is raised.
            TrackedUserPropertyChanges.AddRange(new string[] { nameof(UserItemModel.Name), nameof(UserItemModel.ArenaNickname), "Description" });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Builds one ServerFeatureItemModel per EAvalonFeature value other than All and None. Each
        /// gets a display name and, when the member has one, the text of its DescriptionAttribute.
        /// </summary>
        private void GenerateServerFeatures()
        {
            var permissions = typeof(EAvalonFeature);
            var userFeatures = System.Enum.GetValues(permissions).OfType<EAvalonFeature>().Select(o =>
            {
                // All and None are not selectable features. The null returned for them is
                // filtered out below.
                if (o is EAvalonFeature.All || o is EAvalonFeature.None)
                    return null;

                // Underscores in the enum name become spaces, so a member named A_B shows as "A
                // B".
                var model = new ServerFeatureItemModel() { Feature = o, Name = o.ToString().Replace("_", " ") };
                try
                {
                    // GetMember can return several members with the same name, so only the one
                    // declared on the enum type itself is used.
                    var fieldObj = permissions.GetMember(o.ToString()).FirstOrDefault(m => m.DeclaringType == permissions); //Needed if EAvalonFeature uses child classe enums
                    if (fieldObj != null)
                    {
                        // Indexing [0] throws when the member has no DescriptionAttribute. The
                        // catch swallows that, leaves Description unset, and still returns the
                        // model.
                        string des = ((System.ComponentModel.DescriptionAttribute)fieldObj.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)[0]).Description;
                        model.Description = des;
                    }
                } catch { } //If not utilizing the description attribute
                return model;
            }).Where(o => o != null).ToList();
            Features.AddRange(userFeatures);
        }

        /// <summary>
        /// Same steps as GenerateServerFeatures, applied to EAvalonPermission and filling
        /// PermissionType instead of Feature.
        /// </summary>
        private void GenerateUserPermissions()
        {
            var permissions = typeof(EAvalonPermission);
            var userPermissions = System.Enum.GetValues(permissions).OfType<EAvalonPermission>().Select(o =>
            {
                // All and None are excluded here as they are for features.
                if (o is EAvalonPermission.All || o is EAvalonPermission.None)
                    return null;

                var model = new UserPermissionItemModel() { PermissionType = o, Name = o.ToString().Replace("_", " ") };
                try
                {
                    var fieldObj = permissions.GetMember(o.ToString()).FirstOrDefault(m => m.DeclaringType == permissions); //Needed if EAvalonPermission uses child classe enums
                    if (fieldObj != null)
                    {
                        string des = ((System.ComponentModel.DescriptionAttribute)fieldObj.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)[0]).Description;
                        model.Description = des;
                    }
                }
                catch { } //If not utilizing the description attribute
                return model;
            }).Where(o => o != null).ToList();
            UserPermissions.AddRange(userPermissions);
        }

        /// <summary>
        /// The user is copied with ConvertTo, so edits made here do not reach the caller's
        /// instance. OriginalUser and ModifiedUser are each given their own copy, and setting
        /// ModifiedUser hooks its change tracking.
        /// </summary>
        public static implicit operator ManagementUserItemModel(UserItemModel item)
        {
            var convertedItem = item.ConvertTo<UserItemModel>();
            var originalItem = item.ConvertTo<UserItemModel>();
            // The initializer runs the ModifiedUser setter, which hooks change tracking on that
            // copy. IsRoleUser is true only when the source user's UserId is a key in
            // ManagementRoleIds.
            return new ManagementUserItemModel() { OriginalUser = originalItem, ModifiedUser = convertedItem, IsRoleUser = ManagementRoleIds.ContainsKey(item.UserId) };
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default comparer, and returns true only when the field was actually
            // changed and the event raised.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Sets each listed feature's IsEnabled from whether its flag is set in the server's
        /// Features value, and ignores server flags that have no item. If an item raises
        /// PropertyChanged for this, NotifyPropertyChangedOnPropertyChanged sees it, so set
        /// IsLoading first to keep IsDirty as it is.
        /// </summary>
        public void LoadFeatures(GetServerFeaturesResponse resp)
        {
            foreach (var feature in Features)
            {
                feature.IsEnabled = resp.Features.HasFlag(feature.Feature);
            }
        }

        /// <summary>
        /// Turns the allowed and denied flag sets into one three-state value per permission. A
        /// permission found only in AllowedPermissions becomes Allow, one found in neither stays
        /// Unset, and one found in both becomes Deny.
        /// </summary>
        public void LoadPermissions(GetUserPermissionsResponse resp)
        {
            foreach (var permission in UserPermissions)
            {
                var value = EPermissionValue.Unset;
                if (((EAvalonPermission)resp.AllowedPermissions).HasFlag(permission.PermissionType))
                    value = EPermissionValue.Allow;

                // The denied check runs second, so Deny overrides an earlier Allow for the same
                // bit.
                if (((EAvalonPermission)resp.DeniedPermissions).HasFlag(permission.PermissionType))
                    value = EPermissionValue.Deny;
                permission.Permission = value;
            }
        }

        /// <summary>
        /// Raised by ModifiedUser. Only the property names in TrackedUserPropertyChanges mark the
        /// model dirty, and other user changes are ignored.
        /// </summary>
        private void ConvertedUserOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string name = e.PropertyName;
            if (TrackedUserPropertyChanges.Contains(name))
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// Shared by Features, UserPermissions and ServerProperties. It hooks added items and
        /// unhooks removed ones, so only items currently in a collection report changes, and a
        /// Replace does both. OfType skips items that do not implement INotifyPropertyChanged.
        /// </summary>
        private void UserPermissionsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems.OfType<INotifyPropertyChanged>())
                {
                    newItem.PropertyChanged += NotifyPropertyChangedOnPropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems.OfType<INotifyPropertyChanged>())
                {
                    oldItem.PropertyChanged -= NotifyPropertyChangedOnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change on any hooked item marks the model dirty, subject to the IsLoading
        /// gate in the IsDirty setter.
        /// </summary>
        private void NotifyPropertyChangedOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
        }
    }
    /// <summary>
    /// Plain snapshot of a server property with no change notification, held by
    /// ServerPropertyItemModel.OriginalServerPropertyItem.
    /// </summary>
    public class OriginalServerPropertyItem : IServerPropertyItem
    {
        public string? Default { get; set; }
        public string? Description { get; set; }
        public string? Key { get; set; }
        public string? Value { get; set; }
        public bool IsPassword { get; set; }
        public string? Category { get; set; }
        public bool IsBoolean { get; set; }
    }
    public class ServerPropertyItemModel : IServerPropertyItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays false until OriginalServerPropertyItem is assigned, and until then property
        /// changes do not set IsDirty. Fill the fields first and assign the original last, or the
        /// initial fill marks the item dirty.
        /// </summary>
        private bool _isInitialized = false;
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                if (value == _isDirty)
                    return;
                _isDirty = value;
                OnPropertyChanged();
            }
        }
        public OriginalServerPropertyItem OriginalServerPropertyItem
        {
            get
            {
                return _originalServerPropertyItem;
            }
            set
            {
                // No equality check and no change event here: any assignment, even null, turns
                // dirty tracking on.
                _originalServerPropertyItem = value;
                _isInitialized = true;
            }
        }
        private OriginalServerPropertyItem _originalServerPropertyItem;
        private bool _isDirty;
        public event PropertyChangedEventHandler PropertyChanged;

        #region IServerPropertyItem
        public string? Default
        {
            get
            {
                return _default;
            }
            set
            {
                // String == is an ordinal comparison, so a change in letter case alone counts as a
                // change.
                if (value == _default)
                    return;
                _default = value;
                OnPropertyChanged();
            }
        }

        public string? Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value == _description)
                    return;
                _description = value;
                OnPropertyChanged();
            }
        }

        public string? Key
        {
            get
            {
                return _key;
            }
            set
            {
                if (value == _key)
                    return;
                _key = value;
                OnPropertyChanged();
            }
        }

        public string? Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (value == _value)
                    return;
                _value = value;
                OnPropertyChanged();
            }
        }

        public bool IsPassword
        {
            get
            {
                return _isPassword;
            }
            set
            {
                if (value == _isPassword)
                    return;
                _isPassword = value;
                OnPropertyChanged();
            }
        }

        public string? Category 
        { 
            get
            {
                return _category;
            }
            set
            {
                if (value == _category)
                    return;
                _category = value;
                OnPropertyChanged();
            }
        }

        public bool IsBoolean
        {
            get
            {
                return _isBoolean;
            }
            set
            {
                if (value == _isBoolean)
                    return;
                _isBoolean = value;
                OnPropertyChanged();
            }
        }
        private string? _default;
        private string? _description;
        private string? _key;
        private string? _value;
        private bool _isPassword;
        private string? _category;
        private bool _isBoolean;
        #endregion

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // IsDirty is excluded so its own notification does not re-enter; without that, setting
            // IsDirty to false would immediately set it back to true. Dirty marking happens before
            // the changed property's event is raised. Setting a value back to what it was still
            // leaves IsDirty true, because nothing compares it against OriginalServerPropertyItem.
            if (_isInitialized && propertyName != nameof(IsDirty))
            {
                IsDirty = true;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

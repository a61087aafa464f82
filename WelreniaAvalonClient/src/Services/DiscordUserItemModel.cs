/*
 * Holds a Discord user profile read from JSON through Newtonsoft, and exposes it to WPF bindings
 * through INotifyPropertyChanged. Each JSON-mapped setter ignores writes that do not change the
 * value. When a value does change, the setter also raises change events for the computed
 * properties built from it: the accent brush from AccentColor, and the avatar URL and empty flag
 * from Id and Avatar. A nested comparer gives value equality over the backing fields and the two
 * tokens, for use in collections or change checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Welrenia.Avalon.Client.Extensions.Converter;
using Newtonsoft.Json;

namespace Welrenia.Avalon.Client.Services;

/// <summary>
/// The properties with JsonProperty attributes map snake_case JSON keys. The computed properties
/// are not listed in any change event of their own; they are refreshed only through the setters of
/// their source fields.
/// </summary>
public class DiscordUserItemModel : INotifyPropertyChanged
{
    /// <summary>
    /// The shared comparer instance compares field by field instead of by reference.
    /// </summary>
    [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")]
    [SuppressMessage("ReSharper", "SuggestBaseTypeForParameterInConstructor")]
    public static IEqualityComparer<DiscordUserItemModel> DiscordUserItemModelComparer { get; } = new DiscordUserItemModelEqualityComparer();
    /// <summary>
    /// The backing fields are read directly by the comparer, so adding a field means updating both
    /// Equals and GetHashCode.
    /// </summary>
    private long _accentColor;
    private string _avatar;
    private string _banner;
    private long _discriminator;
    private string _email;
    private long _flags;
    private string _id;
    private DateTimeOffset _lastLogin;
    private long _premiumType;
    private long _publicFlags;
    private string _username;
    private bool _verified;

    #region Json Fields & Properties

    [JsonProperty("accent_color")]
    public long AccentColor
    {
        get => _accentColor;
        set
        {
            if (value == _accentColor)
            { return; }

            _accentColor = value;

            // Raised after the stored value changes, so a binding that re-reads DiscordAccentBrush
            // sees the new color.
            OnPropertyChanged(nameof(AccentColor));
            OnPropertyChanged(nameof(DiscordAccentBrush));
        }
    }

    [JsonProperty("avatar")]
    public string Avatar
    {
        get => _avatar;
        set
        {
            if (value == _avatar)
            { return; }

            _avatar = value;

            // Avatar drives two computed properties, so the setter raises events for both of them
            // as well.
            OnPropertyChanged(nameof(Avatar));
            OnPropertyChanged(nameof(DiscordAvatarUrl));
            OnPropertyChanged(nameof(IsAvatarEmpty));
        }
    }

    [JsonProperty("banner")]
    public string Banner
    {
        get => _banner;
        set
        {
            if (value == _banner)
            { return; }

            _banner = value;

            OnPropertyChanged(nameof(Banner));
        }
    }

    /// <summary>
    /// The token has no JsonProperty attribute, so Newtonsoft uses the property name as the key and
    /// the named converter handles its string value. The setter raises no change event.
    /// </summary>
    [JsonConverter(typeof(BaseStringConverter))]
    public string BearerToken { get; set; }

    /// <summary>
    /// A new brush is built on every read. Zero means no accent color and gives null. For example,
    /// AccentColor 16711680 formats as "#FF0000", which gives a red brush. Any exception from
    /// parsing or conversion is caught and also gives null.
    /// </summary>
    public SolidColorBrush DiscordAccentBrush
    {
        get
        {
            try
            {
                if (AccentColor == 0)
                { return null; }

                // X6 pads to at least six hex digits, so 255 becomes "#0000FF" and not "#FF".
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString($"#{AccentColor:X6}"));
            }
            catch (Exception)
            { return null; }
        }
    }

    /// <summary>
    /// Built from Id and Avatar with a fixed size of 60. If Avatar is empty the URL still has an
    /// empty segment, so callers can check IsAvatarEmpty first.
    /// </summary>
    public string DiscordAvatarUrl => $"https://cdn.discordapp.com/avatars/{Id}/{Avatar}.png?size=60";

    [JsonProperty("discriminator")]
    public long Discriminator
    {
        get => _discriminator;
        set
        {
            if (value == _discriminator)
            { return; }

            _discriminator = value;

            OnPropertyChanged(nameof(Discriminator));
        }
    }

    [JsonProperty("email")]
    public string Email
    {
        get => _email;
        set
        {
            if (value == _email)
            { return; }

            _email = value;

            OnPropertyChanged(nameof(Email));
        }
    }

    [JsonProperty("flags")]
    public long Flags
    {
        get => _flags;
        set
        {
            if (value == _flags)
            { return; }

            _flags = value;

            OnPropertyChanged(nameof(Flags));
        }
    }

    [JsonProperty("id")]
    public string Id
    {
        get => _id;
        set
        {
            if (value == _id)
            { return; }

            _id = value;

            // Id is part of the avatar URL, so a changed Id must refresh DiscordAvatarUrl too.
            OnPropertyChanged(nameof(Id));
            OnPropertyChanged(nameof(DiscordAvatarUrl));
        }
    }

    /// <summary>
    /// True for null, empty or whitespace-only avatar hashes.
    /// </summary>
    public bool IsAvatarEmpty => string.IsNullOrWhiteSpace(Avatar);

    /// <summary>
    /// There is no JsonProperty attribute here, so Newtonsoft's default naming applies.
    /// </summary>
    public DateTimeOffset LastLogin
    {
        get => _lastLogin;
        set
        {
            // DateTimeOffset.Equals compares instants. The same moment given with a different
            // offset counts as unchanged and raises no event.
            if (value.Equals(_lastLogin))
            { return; }

            _lastLogin = value;
            OnPropertyChanged(nameof(LastLogin));
        }
    }

    [JsonProperty("premium_type")]
    public long PremiumType
    {
        get => _premiumType;
        set
        {
            if (value == _premiumType)
            { return; }

            _premiumType = value;

            OnPropertyChanged(nameof(PremiumType));
        }
    }

    [JsonProperty("public_flags")]
    public long PublicFlags
    {
        get => _publicFlags;
        set
        {
            if (value == _publicFlags)
            { return; }

            _publicFlags = value;

            OnPropertyChanged(nameof(PublicFlags));
        }
    }

    [JsonConverter(typeof(BaseStringConverter))]
    public string RefreshToken { get; set; }

    [JsonProperty("username")]
    public string Username
    {
        get => _username;
        set
        {
            if (value == _username)
            { return; }

            _username = value;

            OnPropertyChanged(nameof(Username));
        }
    }

    [JsonProperty("verified")]
    public bool Verified
    {
        get => _verified;
        set
        {
            if (value == _verified)
            { return; }

            _verified = value;

            OnPropertyChanged(nameof(Verified));
        }
    }
    #endregion
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises a LastLogin change without changing the value, so bindings read it again, for example
    /// after a display format that depends on it has changed.
    /// </summary>
    public void UpdateValues()
    {
        OnPropertyChanged(nameof(LastLogin));
    }

    #region Private Methods

    /// <summary>
    /// The CallerMemberName attribute fills in the caller's name only when no argument is given.
    /// The setters here always pass a name explicitly.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the default comparer sees the two values as equal.
    /// Otherwise it stores the value, notifies under the caller's name and returns true.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        { return false; }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    #endregion

    private sealed class DiscordUserItemModelEqualityComparer : IEqualityComparer<DiscordUserItemModel>
    {
        /// <summary>
        /// Returns false if either argument is null, including when both are null. Otherwise every
        /// backing field and both tokens must match, with ordinal string equality.
        /// </summary>
        public bool Equals(DiscordUserItemModel x, DiscordUserItemModel y)
        {
            return x != null
                   && y != null
                   && x._id == y._id
                   && x._username == y._username
                   && x._discriminator == y._discriminator
                   && x._avatar == y._avatar
                   && x._verified == y._verified
                   && x._email == y._email
                   && x._flags == y._flags
                   && x._banner == y._banner
                   && x._accentColor == y._accentColor
                   && x._premiumType == y._premiumType
                   && x._publicFlags == y._publicFlags
                   && x._lastLogin.Equals(y._lastLogin)
                   && x.BearerToken == y.BearerToken
                   && x.RefreshToken == y.RefreshToken;
        }

        /// <summary>
        /// Mixes the same members that Equals compares, so any two instances equal under Equals
        /// hash alike. A null argument is not handled before its fields are read.
        /// </summary>
        public int GetHashCode(DiscordUserItemModel obj)
        {
            // Overflow from multiplying by 397 wraps around instead of throwing.
            unchecked
            {
                // Null strings count as 0. Each later step multiplies the running value by 397 and
                // XORs in the next member's hash.
                var hashCode = (obj._id != null ? obj._id.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (obj._username != null ? obj._username.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj._discriminator.GetHashCode();
                hashCode = (hashCode * 397) ^ (obj._avatar != null ? obj._avatar.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj._verified.GetHashCode();
                hashCode = (hashCode * 397) ^ (obj._email != null ? obj._email.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj._flags.GetHashCode();
                hashCode = (hashCode * 397) ^ (obj._banner != null ? obj._banner.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj._accentColor.GetHashCode();
                hashCode = (hashCode * 397) ^ obj._premiumType.GetHashCode();
                hashCode = (hashCode * 397) ^ obj._publicFlags.GetHashCode();
                hashCode = (hashCode * 397) ^ obj._lastLogin.GetHashCode();
                hashCode = (hashCode * 397) ^ (obj.BearerToken != null ? obj.BearerToken.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (obj.RefreshToken != null ? obj.RefreshToken.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}

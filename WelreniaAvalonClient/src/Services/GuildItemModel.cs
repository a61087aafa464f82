/*
 * Holds one guild's data for WPF binding and implements the IGuild contract. Each property setter
 * ignores writes that do not change the value and raises PropertyChanged with a hard-coded name.
 * No property depends on another, so each setter raises only its own event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Client.Services;

/// <summary>
/// The object is mutable. Bindings track its changes through the event, not through replacing the
/// instance.
/// </summary>
public class GuildItemModel : IGuild, INotifyPropertyChanged
{
    private string _guildName;
    private bool _isDefault;
    private int _emblem;
    private string _guildID;
    /// <summary>
    /// The leading-capital names _ID and _Motd differ in style from the other fields but work the
    /// same way.
    /// </summary>
    private ushort _ID;
    private string _Motd;
    private string _name;
    private string _omotd;
    private long _realmPoints;

    #region Properties

    public string GuildName
    {
        get => _guildName;
        set
        {
            if (value == _guildName)
            { return; }

            _guildName = value;

            // The event names are string literals. Renaming a property without updating its string
            // breaks the binding's updates silently.
            OnPropertyChanged("GuildName");
        }
    }

    public bool IsDefault
    {
        get => _isDefault;
        set
        {
            if (value == _isDefault)
            { return; }

            _isDefault = value;

            OnPropertyChanged("IsDefault");
        }
    }

    public int Emblem
    {
        get => _emblem;
        set
        {
            if (value == _emblem)
            { return; }

            _emblem = value;

            OnPropertyChanged("Emblem");
        }
    }

    public string GuildID
    {
        get => _guildID;
        set
        {
            if (value == _guildID)
            { return; }

            _guildID = value;

            OnPropertyChanged("GuildID");
        }
    }

    /// <summary>
    /// ID is a ushort, so its range is 0 to 65535. GuildID is a separate string.
    /// </summary>
    public ushort ID
    {
        get => _ID;
        set
        {
            if (value == _ID)
            { return; }

            _ID = value;

            OnPropertyChanged("ID");
        }
    }

    public string Motd
    {
        get => _Motd;
        set
        {
            if (value == _Motd)
            { return; }

            _Motd = value;

            OnPropertyChanged("Motd");
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            if (value == _name)
            { return; }

            _name = value;

            OnPropertyChanged("Name");
        }
    }

    public string Omotd
    {
        get => _omotd;
        set
        {
            if (value == _omotd)
            { return; }

            _omotd = value;

            OnPropertyChanged("Omotd");
        }
    }

    public long RealmPoints
    {
        get => _realmPoints;
        set
        {
            if (value == _realmPoints)
            { return; }

            _realmPoints = value;

            OnPropertyChanged("RealmPoints");
        }
    }
    #endregion
    public event PropertyChangedEventHandler PropertyChanged;

    #region Private Methods

    /// <summary>
    /// Invoking through ?. skips the call when nothing is subscribed.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Compares with EqualityComparer&lt;T&gt;.Default. It returns true only when it stored a new
    /// value and raised the event.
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

}

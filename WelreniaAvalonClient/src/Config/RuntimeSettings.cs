/*
 * Root object of runtime.json. It groups window positions, friend list filtering, a test mode
 * flag, queue settings and the nested character select and overlay settings. ConfigManager writes
 * and reads this whole tree as one file, so the nested objects are saved whenever this one is.
 * Each setter raises PropertyChanged only on a real change, and the test mode setter also notifies
 * LoginService.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Welrenia.Avalon.Client.View.Home;
using Newtonsoft.Json;

namespace Welrenia.Avalon.Client.Config;

public class RuntimeSettings : INotifyPropertyChanged, ISettingsFile
{
    /// <summary>
    /// Both the equipment editor and macro view positions start at (100, 0).
    /// </summary>
    private Point _editEquipmentLocation = new(100, 0);
    private FriendListFilteringOptions _friendListFilteringOptions = new();
    private bool _isTestMode;

    private Point _macroViewLocation = new(100, 0);

    private bool _outOfBoxAccountLinkPrompt;
    private Welrenia.Avalon.Client.Services.Game.QueueSettings queueSettings = new Welrenia.Avalon.Client.Services.Game.QueueSettings();

    /// <summary>
    /// The nested objects start non-null. A file holding an explicit null for one of them sets it
    /// to null when loaded.
    /// </summary>
    private RuntimeCharacterSelectSettings _runtimeCharacterSelectSettings = new();

    private RuntimeOverlaySettings _runtimeOverlaySettings = new();

    public Point EditEquipmentLocation
    {
        get => _editEquipmentLocation;
        set
        {
            if (value.Equals(_editEquipmentLocation)) return;
            _editEquipmentLocation = value;
            OnPropertyChanged();
        }
    }


    public FriendListFilteringOptions FriendListFilteringOptions
    {
        get => _friendListFilteringOptions;
        set
        {
            if (Equals(value, _friendListFilteringOptions)) return;
            _friendListFilteringOptions = value;
            OnPropertyChanged();
        }
    }


    public bool IsTestMode
    {
        get => _isTestMode;
        set
        {
            if (value == _isTestMode) return;
            _isTestMode = value;
            OnPropertyChanged();
            // Runs after the notification and only when the value changes. The null-conditional
            // call does nothing while LoginService.Instance is null. It also runs when loading a
            // file sets the flag to true.
            Welrenia.Avalon.Client.Services.LoginService.Instance?.UserItemModelOnStateChanged();
        }
    }

    public Point MacroViewLocation
    {
        get => _macroViewLocation;
        set
        {
            if (value.Equals(_macroViewLocation)) return;
            _macroViewLocation = value;
            OnPropertyChanged();
        }
    }


    public bool OutOfBoxAccountLinkPrompt
    {
        get => _outOfBoxAccountLinkPrompt;
        set
        {
            if (value == _outOfBoxAccountLinkPrompt) return;
            _outOfBoxAccountLinkPrompt = value;
            OnPropertyChanged();
        }
    }

    public Welrenia.Avalon.Client.Services.Game.QueueSettings QueueSettings
    {
        get => queueSettings;
        set
        {
            if (Equals(value, queueSettings)) return;
            queueSettings = value;
            OnPropertyChanged();
        }
    }

    public RuntimeCharacterSelectSettings RuntimeCharacterSelectSettings
    {
        get => _runtimeCharacterSelectSettings;
        set
        {
            if (Equals(value, _runtimeCharacterSelectSettings)) return;
            _runtimeCharacterSelectSettings = value;
            OnPropertyChanged();
        }
    }

    public RuntimeOverlaySettings RuntimeOverlaySettings
    {
        get => _runtimeOverlaySettings;
        set
        {
            if (Equals(value, _runtimeOverlaySettings)) return;
            _runtimeOverlaySettings = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Not serialized; it names the file that ConfigManager reads and writes for this type.
    /// </summary>
    [JsonIgnore]
    public string FileName => "runtime.json";

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}

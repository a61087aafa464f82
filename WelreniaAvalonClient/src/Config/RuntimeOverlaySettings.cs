/*
 * Holds the overlay options saved inside RuntimeSettings: feature and visibility flags, three
 * sound hotkeys, and the nested group window settings. Each setter skips equal values and raises
 * PropertyChanged. IsGameChatEnabled and IsPlayerSummaryEnabled also raise static events carrying
 * the new value, so listeners that do not hold this instance can react. Hotkeys are written and
 * read through HotkeyJsonConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Extensions.Converter;
using Welrenia.Avalon.Client.Util;
using MahApps.Metro.Controls;
using Newtonsoft.Json;

namespace Welrenia.Avalon.Client.Config;

public class RuntimeOverlaySettings : INotifyPropertyChanged
{
    /// <summary>
    /// The three hotkey fields start as null until they are assigned or loaded.
    /// </summary>
    private HotKey _bothTeamSoundHotkey;

    /// <summary>
    /// These flags default to true: arena group, floating overlay, game radio, observer view and
    /// setup play button. The other flags default to false.
    /// </summary>
    private bool _isArenaGroupVisible = true;

    private bool _isAudioHotkeysEnabled;

    private bool _isDelayCountdownEnabled;
    
    private bool _isFloatingOverlayEnabled = true;

    private bool _isGameChatEnabled;
    
    private bool _isGameRadioEnabled = true;

    private bool _isObserverViewVisible = true;

    private bool _isOverlayEditMode;
    
    private bool _isPlayerSummaryEnabled;
    
    private bool _isSetupPlayButtonEnabled = true;

    private HotKey _leftTeamSoundHotkey;

    private OverlayGroupWindowSettings _overlayGroupWindowSettings = new OverlayGroupWindowSettings();

    private HotKey _rightTeamSoundHotkey;

    /// <summary>
    /// The converter attribute makes the hotkey go through HotkeyJsonConverter instead of default
    /// serialization.
    /// </summary>
    [JsonConverter(typeof(HotkeyJsonConverter))]
    public HotKey BothTeamSoundHotkey
    {
        get => _bothTeamSoundHotkey;
        set
        {
            if (Equals(value, _bothTeamSoundHotkey)) return;
            _bothTeamSoundHotkey = value;
            OnPropertyChanged();
        }
    }


    public bool IsArenaGroupVisible
    {
        get => _isArenaGroupVisible;
        set
        {
            if (value == _isArenaGroupVisible) return;
            _isArenaGroupVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsAudioHotkeysEnabled
    {
        get => _isAudioHotkeysEnabled;
        set
        {
            if (value == _isAudioHotkeysEnabled) return;
            _isAudioHotkeysEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsDelayCountdownEnabled
    {
        get => _isDelayCountdownEnabled;
        set
        {
            if (value == _isDelayCountdownEnabled) return;
            _isDelayCountdownEnabled = value;
            OnPropertyChanged();
        }
    }
    
    public bool IsFloatingOverlayEnabled
    {
        get => _isFloatingOverlayEnabled;
        set
        {
            if (value == _isFloatingOverlayEnabled) return;
            _isFloatingOverlayEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsGameChatEnabled
    {
        get => _isGameChatEnabled;
        set
        {
            if (value == _isGameChatEnabled)
                return;

            _isGameChatEnabled = value;
            OnPropertyChanged();
            // Raised after PropertyChanged and only when the value changes. Json.NET assigns
            // through this setter, so loading a file that holds true also fires the event, because
            // the field defaults to false.
            InGameChatOptionChanged?.Invoke(value);
        }
    }

    public bool IsGameRadioEnabled
    {
        get => _isGameRadioEnabled;
        set
        {
            if (value == _isGameRadioEnabled) return;
            _isGameRadioEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsObserverViewVisible
    {
        get => _isObserverViewVisible;
        set
        {
            if (value == _isObserverViewVisible) return;
            _isObserverViewVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsOverlayEditMode
    {
        get => _isOverlayEditMode;
        set
        {
            if (value == _isOverlayEditMode) return;
            _isOverlayEditMode = value;
            OnPropertyChanged();
        }
    }

    
    public bool IsPlayerSummaryEnabled
    {
        get => _isPlayerSummaryEnabled;
        set
        {
            if (value == _isPlayerSummaryEnabled) return;
            _isPlayerSummaryEnabled = value;
            OnPropertyChanged();
            
            // As with the game chat flag, loading a stored true fires this event, because the
            // field starts as false.
            PlayerSummaryEdited?.Invoke(value);
        }
    }


    public bool IsSetupPlayButtonEnabled
    {
        get => _isSetupPlayButtonEnabled;
        set
        {
            if (value == _isSetupPlayButtonEnabled) return;
            _isSetupPlayButtonEnabled = value;
            OnPropertyChanged();
        }
    }

    [JsonConverter(typeof(HotkeyJsonConverter))]
    public HotKey LeftTeamSoundHotkey
    {
        get => _leftTeamSoundHotkey;
        set
        {
            if (Equals(value, _leftTeamSoundHotkey)) return;
            _leftTeamSoundHotkey = value;
            OnPropertyChanged();
        }
    }

    public OverlayGroupWindowSettings OverlayGroupWindowSettings
    {
        get => _overlayGroupWindowSettings;
        set
        {
            // Only replacing the nested object notifies here. Changes inside it are reported only
            // by that object's own PropertyChanged.
            if (Equals(value, _overlayGroupWindowSettings)) return;
            _overlayGroupWindowSettings = value;
            OnPropertyChanged();
        }
    }

    [JsonConverter(typeof(HotkeyJsonConverter))]
    public HotKey RightTeamSoundHotkey
    {
        get => _rightTeamSoundHotkey;
        set
        {
            if (Equals(value, _rightTeamSoundHotkey)) return;
            _rightTeamSoundHotkey = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The static events fire for changes on any instance of this class. Their handlers stay
    /// attached to the type, not to a particular instance.
    /// </summary>
    public static event Action<bool> InGameChatOptionChanged;

    public static event Action<bool> PlayerSummaryEdited;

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

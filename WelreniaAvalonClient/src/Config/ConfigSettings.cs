using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Welrenia.Avalon.Client.Config;

/// <summary>
/// Saved as config.json and loaded at start by App.RegisterTypes.
/// </summary>
public class ConfigSettings : INotifyPropertyChanged, ISettingsFile
{
    private MiscSettings _miscSettings = new();

    public MiscSettings MiscSettings
    {
        get => _miscSettings;
        set => SetField(ref _miscSettings, value);
    }

    [JsonIgnore]
    public string FileName => "config.json";

    public event PropertyChangedEventHandler PropertyChanged;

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

public class MiscSettings : INotifyPropertyChanged
{
    private ELoginWindowStartup _loginWindowStartup;

    public ELoginWindowStartup LoginWindowStartup
    {
        get => _loginWindowStartup;
        set
        {
            if (value == _loginWindowStartup) return;
            _loginWindowStartup = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }
}

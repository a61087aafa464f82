/*
 * Persisted as quicklogin.json. It wraps a single LoginSettings object, and ConfigManager can
 * force its bindings to refresh through UpdateValues.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Services;
using MahApps.Metro.Controls;
using Newtonsoft.Json;

namespace Welrenia.Avalon.Client.Config;

public class QuickLoginSettings : INotifyPropertyChanged, ISettingsFile
{
    private LoginSettings _loginSettings = new();
    
    


    public LoginSettings LoginSettings
    {
        get => _loginSettings;
        set
        {
            if (Equals(value, _loginSettings)) return;
            _loginSettings = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// JsonIgnore keeps the file name out of the saved JSON, since the type itself fixes it.
    /// </summary>
    [JsonIgnore]
    public string FileName => "quicklogin.json";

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

    /// <summary>
    /// Raises a change for LoginSettings without replacing it. Bindings then re-read the object
    /// after its contents changed in place.
    /// </summary>
    public void UpdateValues()
    {
        OnPropertyChanged(nameof(LoginSettings));
    }
}

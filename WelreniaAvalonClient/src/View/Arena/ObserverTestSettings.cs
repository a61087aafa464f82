/*
 * Bindable set of four observer test switches: blue team, health change, loading multiple players
 * and showing a clock. Three setters compare and notify inline, while IsShowingClock goes through
 * SetField. Both paths raise PropertyChanged only when the value actually changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View.Arena;

public class ObserverTestSettings : INotifyPropertyChanged
{
    private bool _blueTeamEnabled;
    private bool _healthChangeEnabled;
    private bool _loadMultiplePlayers;
    private bool _isShowingClock;

public bool IsBlueTeamEnabled
    {
        get
        {
            return _blueTeamEnabled;
        }
        set
        {
            if (value == _blueTeamEnabled)
            {
                return;
            }

            _blueTeamEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsHealthChangeEnabled
    {
        get
        {
            return _healthChangeEnabled;
        }
        set
        {
            if (value == _healthChangeEnabled)
            {
                return;
            }

            _healthChangeEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsLoadingMultiplePlayers
    {
        get
        {
            return _loadMultiplePlayers;
        }
        set
        {
            if (value == _loadMultiplePlayers)
            {
                return;
            }

            _loadMultiplePlayers = value;
            OnPropertyChanged();
        }
    }

    public bool IsShowingClock
    {
        get
        {
            return _isShowingClock;
        }
        set
        {
            // SetField's result is ignored here; CallerMemberName fills in IsShowingClock as the
            // notified property name.
            SetField(ref _isShowingClock, value);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Does nothing when no handler is subscribed.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// EqualityComparer&lt;T&gt;.Default lets one check serve any field type; the result reports
    /// whether the field was changed.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}

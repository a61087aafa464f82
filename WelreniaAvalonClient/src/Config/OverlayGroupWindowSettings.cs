/*
 * Holds layout options for the group overlay windows: team window margins, bar and group widths,
 * class icon visibility, popout state and overlay style. Every setter compares the new value with
 * the stored one and raises PropertyChanged only when it differs, so bound views update just on
 * real changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Welrenia.Avalon.Client.Config;

public class OverlayGroupWindowSettings : INotifyPropertyChanged
{
    private bool _isGroupClassIconVisible;
    private bool _isPopoutOverlay;
    /// <summary>
    /// The blue margin starts at left 800 and the red margin at left -800, both with top 200, so
    /// the two team windows are mirrored horizontally.
    /// </summary>
    private Thickness _blueTeamWindowMargin = new Thickness(800, 200, 0, 0);
    private double _groupHealthBarWidth = 220;
    private int _playerGroupWidth = 200;
    /// <summary>
    /// Starts at -1, which is not a valid zero-based index.
    /// </summary>
    private int _popoutDisplayIndex = -1;

    private Thickness _redTeamWindowMargin = new Thickness(-800, 200, 0, 0);
    private EOverlayStyle overlayStyle;

    public Thickness BlueTeamWindowMargin
    {
        get => _blueTeamWindowMargin;
        set
        {
            if (value.Equals(_blueTeamWindowMargin)) return;
            _blueTeamWindowMargin = value;
            OnPropertyChanged();
        }
    }


    public double GroupHealthBarWidth
    {
        get => _groupHealthBarWidth;
        set
        {
            // The value is clamped to the range 100 to 300 before the equality check. For example,
            // 350 becomes 300 and 50 becomes 100. Setting 350 while the width is already 300
            // therefore raises nothing.
            value = System.Math.Max(100, System.Math.Min(300, value));
            if (value.Equals(_groupHealthBarWidth)) return;
            _groupHealthBarWidth = value;
            OnPropertyChanged();
        }
    }

    public bool IsGroupClassIconVisible
    {
        get => _isGroupClassIconVisible;
        set
        {
            if (value == _isGroupClassIconVisible) return;
            _isGroupClassIconVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsPopoutOverlay
    {
        get => _isPopoutOverlay;
        set
        {
            if (value == _isPopoutOverlay) return;
            _isPopoutOverlay = value;
            OnPropertyChanged();
        }
    }

    public int PlayerGroupWidth
    {
        get => _playerGroupWidth;
        set
        {
            if (value == _playerGroupWidth) return;
            _playerGroupWidth = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    ///     The display index
    /// </summary>
    public int PopoutDisplayIndex
    {
        get => _popoutDisplayIndex;
        set
        {
            if (value == _popoutDisplayIndex) return;
            _popoutDisplayIndex = value;
            OnPropertyChanged();
        }
    }

    public Thickness RedTeamWindowMargin
    {
        get => _redTeamWindowMargin;
        set
        {
            if (value.Equals(_redTeamWindowMargin)) return;
            _redTeamWindowMargin = value;
            OnPropertyChanged();
        }
    }

    public EOverlayStyle OverlayStyle
    {
        get => overlayStyle;
        // Goes through SetField, which has the same skip-if-equal and notify behaviour as the
        // hand-written setters.
        set => SetField(ref overlayStyle, value);
    }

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

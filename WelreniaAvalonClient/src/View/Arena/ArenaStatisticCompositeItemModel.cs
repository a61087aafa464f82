/*
 * Bindable row model for one arena statistic of one user, holding the statistic kind, its value, a
 * percentage, a team index, a visibility flag and the user's Guid. Each setter stores a new value
 * and raises PropertyChanged only when the value differs. The user's display model is not stored;
 * it is looked up from the group service each time it is read.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using RalvoZa.Controllers;

namespace Welrenia.Avalon.Client.View.Arena;

public class ArenaStatisticCompositeItemModel : INotifyPropertyChanged
{
    private bool _isVisible;
    private double _percentage;
    private long _stat;
    private EVisibleArenaStatistics _statistic;
    private int _teamIndex;
    private System.Guid _userId;

    public bool IsVisible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            if (value == _isVisible)
            {
                return;
            }

            _isVisible = value;
            OnPropertyChanged();
        }
    }
    public double Percentage
    {
        get
        {
            return _percentage;
        }
        set
        {
            // double.Equals treats two NaN values as equal, so assigning NaN again raises no
            // second notification, unlike a == comparison.
            if (value.Equals(_percentage))
            {
                return;
            }

            _percentage = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Re-queried on every read, so it follows the current contents of GroupService.Instance.Users
    /// and yields null when no user has a matching UserId.
    /// </summary>
    public UserItemModel ResolvedUser
    {
        get
        {
            
            return GroupService.Instance.Users.FirstOrDefault(o => o.UserId == UserId);
        }
    }
    public long Stat
    {
        get
        {
            return _stat;
        }
        set
        {
            if (value == _stat)
            {
                return;
            }

            _stat = value;
            OnPropertyChanged();
        }
    }
    public EVisibleArenaStatistics Statistic
    {
        get
        {
            return _statistic;
        }
        set
        {
            if (value == _statistic)
            {
                return;
            }

            _statistic = value;
            OnPropertyChanged();
        }
    }
    public int TeamIndex
    {
        get
        {
            return _teamIndex;
        }
        set
        {
            if (value == _teamIndex)
            {
                return;
            }

            _teamIndex = value;
            OnPropertyChanged();
        }
    }
    public System.Guid UserId
    {
        get
        {
            return _userId;
        }
        set
        {
            if (value.Equals(_userId))
            {
                return;
            }

            _userId = value;
            OnPropertyChanged();
            // ResolvedUser has no backing field, so bindings on it refresh only through this extra
            // notification when the id changes.
            OnPropertyChanged(nameof(ResolvedUser));
        }
    }
    
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the default comparer finds the values equal; otherwise
    /// it stores the value and notifies under the caller's member name.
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

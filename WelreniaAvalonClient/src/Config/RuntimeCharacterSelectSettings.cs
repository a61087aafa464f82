/*
 * Holds the character selection options: a favorites list and two flags for filtering to favorites
 * and for sorting by the list. Each setter raises PropertyChanged only when the value actually
 * changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.Config;

public class RuntimeCharacterSelectSettings : INotifyPropertyChanged
{
    private List<string> _favorites = new List<string>();


    private bool _isShowingOnlyFavorites;

    private bool _isSortingByList;

    /// <summary>
    /// Equals on lists compares references. Adding or removing names in the current list raises no
    /// notification; only assigning a different list instance does.
    /// </summary>
    public List<string> Favorites
    {
        get => _favorites;
        set
        {
            if (Equals(value, _favorites)) return;
            _favorites = value;
            OnPropertyChanged();
        }
    }

    public bool IsShowingOnlyFavorites
    {
        get => _isShowingOnlyFavorites;
        set
        {
            if (value == _isShowingOnlyFavorites) return;
            _isShowingOnlyFavorites = value;
            OnPropertyChanged();
        }
    }

    public bool IsSortingByList
    {
        get => _isSortingByList;
        set
        {
            if (value == _isSortingByList) return;
            _isSortingByList = value;
            OnPropertyChanged();
        }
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

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.View.Character;

namespace Welrenia.Avalon.Client.View.Home;

/// <summary>
/// Text filter of the friend list. A change of the text asks the list to refresh, because the
/// text is not one of the live-filtering properties.
/// </summary>
public class FriendSearchFilterOptions : IItemFilteringOptions<UserItemModel>, INotifyPropertyChanged
{
    private string _filterText;

    public string FilterText
    {
        get => _filterText;
        set
        {
            if (value == _filterText) return;
            _filterText = value;
            OnPropertyChanged();
            FilterViewRefreshRequest?.Invoke();
        }
    }

    public event Action FilterViewRefreshRequest;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A blank filter accepts every user; otherwise the name must contain the text, ignoring case.
    /// </summary>
    public bool CheckString(UserItemModel item)
    {
        return string.IsNullOrWhiteSpace(FilterText) ||
               (item?.Name?.Contains(FilterText, StringComparison.InvariantCultureIgnoreCase) ?? false);
    }

    public bool ShouldShow(UserItemModel item)
    {
        return item != null && CheckString(item);
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

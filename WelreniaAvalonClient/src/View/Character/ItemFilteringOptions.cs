using System;
using System.Collections.Generic;

namespace Welrenia.Avalon.Client.View.Character;

/// <summary>
/// Filter of the equipment item search: an item shows when its category fits one of the selected
/// slots and its name contains the search text.
/// </summary>
public class ItemFilteringOptions : IItemFilteringOptions<ConvertedDbItem>
{
    private HashSet<string> _activeCategories = new();
    private string _filterText;

    public HashSet<string> ActiveCategories
    {
        get => _activeCategories;
        set
        {
            _activeCategories = value;
            FilterViewRefreshRequest?.Invoke();
        }
    }

    public string FilterText
    {
        get => _filterText;
        set
        {
            if (value == _filterText) return;
            _filterText = value;
            FilterViewRefreshRequest?.Invoke();
        }
    }

    public event Action FilterViewRefreshRequest;

    public bool CheckString(ConvertedDbItem item)
    {
        return string.IsNullOrWhiteSpace(FilterText)
               || (item.Name?.Contains(FilterText, StringComparison.InvariantCultureIgnoreCase) ?? false);
    }

    public bool ShouldShow(ConvertedDbItem item)
    {
        return ActiveCategories != null && item.Category != null && ActiveCategories.Contains(item.Category) && CheckString(item);
    }
}

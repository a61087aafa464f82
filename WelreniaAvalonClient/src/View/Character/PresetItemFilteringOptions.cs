using System;

namespace Welrenia.Avalon.Client.View.Character;

/// <summary>
/// Filter of the preset list: a preset shows when its name contains the filter text.
/// </summary>
public class PresetItemFilteringOptions : IItemFilteringOptions<EquipmentPresetItemModel>
{
    private string _filterText;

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

    public bool CheckString(EquipmentPresetItemModel item)
    {
        return string.IsNullOrWhiteSpace(FilterText)
               || (item.PresetName?.Contains(FilterText, StringComparison.InvariantCultureIgnoreCase) ?? false);
    }

    public bool ShouldShow(EquipmentPresetItemModel item)
    {
        return CheckString(item);
    }
}

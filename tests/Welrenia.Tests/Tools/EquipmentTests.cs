using ServiceStack;
using Welrenia.Avalon.Client;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Equipment;
using Xunit;

namespace Welrenia.Tests.Tools;

public class EquipmentTests
{
    private static EquipmentLoadoutItemModel Loadout() => new()
    {
        Equipment =
        {
            new EquipmentItemModel { EquipmentSlot = EAvalonEquipmentSlot.CHEST, Model = 10, Color = 3 },
            new EquipmentItemModel { EquipmentSlot = EAvalonEquipmentSlot.GLOVES, Model = 20, Color = 4 }
        }
    };

    [Fact]
    public void EditedLoadout_DiffersFromItsBaseline_UntilTheEditIsUndone()
    {
        // The editor keeps a Clone of the loaded loadout as baseline and compares with it.
        var current = Loadout();
        var baseline = current.Clone();
        Assert.True(EquipmentLoadoutItemModel.EquipmentComparer.Equals(baseline, current));

        current.Equipment[0].Model = 11;
        Assert.False(EquipmentLoadoutItemModel.EquipmentComparer.Equals(baseline, current));
        Assert.Equal(10, baseline.Equipment[0].Model);

        current.Equipment[0].Model = 10;
        Assert.True(EquipmentLoadoutItemModel.EquipmentComparer.Equals(baseline, current));
    }

    [Fact]
    public void ItemSearch_ShowsOnlyItemsOfTheSelectedSlotsMatchingTheText()
    {
        var options = new ItemFilteringOptions { ActiveCategories = new(new[] { "cloak" }) };
        var refreshes = 0;
        options.FilterViewRefreshRequest += () => refreshes++;

        Assert.True(options.ShouldShow(new ConvertedDbItem { ModelId = 1, Name = "Red Cloak", Category = "cloak" }));
        Assert.False(options.ShouldShow(new ConvertedDbItem { ModelId = 2, Name = "Tower Shield", Category = "shield" }));

        options.FilterText = "blue";
        Assert.Equal(1, refreshes);
        Assert.False(options.ShouldShow(new ConvertedDbItem { ModelId = 1, Name = "Red Cloak", Category = "cloak" }));
        Assert.True(options.ShouldShow(new ConvertedDbItem { ModelId = 3, Name = "Blue Cloak", Category = "cloak" }));
    }

    [Fact]
    public void ServerPreset_ConvertsToTheListItem_AndCheckingItIsAnnounced()
    {
        // The preset list is filled as the editor does: ConvertTo, then the equipment list.
        var preset = new AvalonEquipmentPreset
        {
            PresetName = "Arena",
            Equipment = { new AvalonEquipmentItem { EquipmentSlot = EAvalonEquipmentSlot.CHEST, Model = 10, Color = 3 } }
        };
        var item = preset.ConvertTo<EquipmentPresetItemModel>();
        item.Equipment = preset.Equipment;

        EquipmentPresetItemModel checkedPreset = null;
        void OnChecked(EquipmentPresetItemModel p) => checkedPreset = p;
        EquipmentPresetItemModel.PresetChecked += OnChecked;
        try
        {
            item.IsChecked = true;
        }
        finally
        {
            EquipmentPresetItemModel.PresetChecked -= OnChecked;
        }

        Assert.Equal("Arena", item.PresetName);
        Assert.Equal(10, Assert.Single(item.Equipment).Model);
        Assert.Same(item, checkedPreset);
    }
}

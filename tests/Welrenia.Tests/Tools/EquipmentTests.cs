using Welrenia.Avalon.Client;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Home;
using Xunit;

namespace Welrenia.Tests.Tools;

public class EquipmentTests
{
    /// <summary>
    /// Builds fresh instances with two items in distinct slots, so no test shares item objects.
    /// </summary>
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
        // The baseline must be a deep copy: editing the current item left the baseline's Model at
        // 10.
        Assert.Equal(10, baseline.Equipment[0].Model);

        // Restoring the value makes them equal again, so the comparer checks values rather than
        // references.
        current.Equipment[0].Model = 10;
        Assert.True(EquipmentLoadoutItemModel.EquipmentComparer.Equals(baseline, current));

        // An added item is a change too, whichever side is compared first.
        current.Equipment.Add(new EquipmentItemModel { EquipmentSlot = EAvalonEquipmentSlot.BOOTS, Model = 30 });
        Assert.False(EquipmentLoadoutItemModel.EquipmentComparer.Equals(baseline, current));
        Assert.False(EquipmentLoadoutItemModel.EquipmentComparer.Equals(current, baseline));
    }

    [Fact]
    public void ItemSearch_ShowsOnlyItemsOfTheSelectedSlotsMatchingTheText()
    {
        // Only the cloak category is active, so the shield is hidden even before any text is
        // typed.
        var options = new ItemFilteringOptions { ActiveCategories = new(new[] { "cloak" }) };
        var refreshes = 0;
        options.FilterViewRefreshRequest += () => refreshes++;

        Assert.True(options.ShouldShow(new ConvertedDbItem { ModelId = 1, Name = "Red Cloak", Category = "cloak" }));
        Assert.False(options.ShouldShow(new ConvertedDbItem { ModelId = 2, Name = "Tower Shield", Category = "shield" }));

        // Each FilterText change raises one refresh request so the view filters again.
        options.FilterText = "blue";
        Assert.Equal(1, refreshes);
        // Text and category must both match, so the red cloak is now hidden.
        Assert.False(options.ShouldShow(new ConvertedDbItem { ModelId = 1, Name = "Red Cloak", Category = "cloak" }));
        Assert.True(options.ShouldShow(new ConvertedDbItem { ModelId = 3, Name = "Blue Cloak", Category = "cloak" }));
    }
}

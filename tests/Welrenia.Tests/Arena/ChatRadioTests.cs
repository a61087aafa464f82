using Welrenia.Avalon.Client.View.Airspace;
using Xunit;

namespace Welrenia.Tests.Arena;

public class ChatRadioTests
{
    // E6: an option picks a child of the current node by position; a branch becomes the current
    // node, and a position that is not there changes nothing.
    [Fact]
    public void SelectCategoryOption_OpensBranchesByPosition()
    {
        var radio = new ChatRadioViewModel();

        Assert.True(radio.SelectCategoryOption(2));
        Assert.Equal("Support", radio.SelectedCategory.Name);
        Assert.True(radio.SelectCategoryOption(3));
        Assert.Equal("Buffs", radio.SelectedCategory.Name);

        Assert.False(radio.SelectCategoryOption(3));
        Assert.False(radio.SelectCategoryOption(-1));
        Assert.Equal("Buffs", radio.SelectedCategory.Name);
        Assert.True(radio.SelectedCategory.Children[0].IsFinal);
    }
}

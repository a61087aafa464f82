using Welrenia.Avalon.Client.View.Airspace;
using Xunit;

namespace Welrenia.Tests.Arena;

public class ChatRadioTests
{
    // A key picks the child of the current node that carries its label, by position; a branch
    // becomes the current node, and a key or position that is not there changes nothing.
    [Fact]
    public void SelectCategoryOption_OpensBranchesByKeyLabel()
    {
        var radio = new ChatRadioViewModel();

        Assert.True(radio.SelectCategoryOption(radio.FindCategoryOption("G")));
        Assert.Equal("Support", radio.SelectedCategory.Name);
        Assert.True(radio.SelectCategoryOption(radio.FindCategoryOption("B")));
        Assert.Equal("Buffs", radio.SelectedCategory.Name);

        Assert.Equal(-1, radio.FindCategoryOption("B"));
        Assert.False(radio.SelectCategoryOption(3));
        Assert.False(radio.SelectCategoryOption(-1));
        Assert.Equal("Buffs", radio.SelectedCategory.Name);
        Assert.True(radio.SelectedCategory.Children[0].IsFinal);
    }
}

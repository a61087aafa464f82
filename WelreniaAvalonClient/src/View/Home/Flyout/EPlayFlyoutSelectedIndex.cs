/*
 * Play flyout selection indexes, with None at -1 so that Custom is zero.
 */
namespace Welrenia.Avalon.Client.View.Home.Flyout;

public enum EPlayFlyoutSelectedIndex
{
    None = -1,
    Custom,
    Ranked,
    Unranked,
    Setup
}

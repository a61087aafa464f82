/*
 * Pairs a hamburger menu icon item with an integer index.
 */
using MahApps.Metro.Controls;

namespace Welrenia.Avalon.Client;

public class HistoryEntry
{
    public int Index { get; set; }
    public HamburgerMenuIconItem Item { get; set; }
}

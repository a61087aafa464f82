/*
 * Summary row for one player's games, wins and play time.
 */
using Newtonsoft.Json;

namespace Welrenia.Avalon.Communication.DataObject.Web;

public class PlayerOverviewItem : IPlayerOverviewItem
{
    public long Games { get; set; }
    public DateTimeOffset LastPlayed { get; set; }
    public long MostRecentGame { get; set; }
    public string Name { get; set; }
    public TimeSpan TotalPlayed { get; set; }
    public long Wins { get; set; }
    /// <summary>
    /// Derived rather than stored: 10 games with 7 wins gives 3 losses.
    /// </summary>
    public long Losses => Games - Wins;
}

using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View;

/// <summary>
/// A player met on the same team. TotalGames is the key of the games-played sort of the pick list.
/// </summary>
public class PeerDataItemModel : PeerData
{
    public int TotalGames => Wins + Losses;

    /// <summary>
    /// Same formula as WinrateConverter. Zero wins gives 0 without dividing.
    /// </summary>
    public double WinPercentage => Wins > 0 ? (double) Wins / (Wins + Losses) * 100 : 0d;
}

using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View;

/// <summary>
/// A player met on the opposing team. TotalGames is the key of the games-played sort of the pick list.
/// </summary>
public class FoeDataItemModel : FoeData
{
    public int TotalGames => Wins + Losses;
}

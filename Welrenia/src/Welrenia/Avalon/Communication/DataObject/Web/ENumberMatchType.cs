namespace Welrenia.Avalon.Communication.DataObject.Web;

/// <summary>
/// Values are implicit (0 to 5), so reordering members changes their meaning.
/// </summary>
public enum ENumberMatchType
{
    Equals,
    GreaterThanOrEqual,
    LessThanOrEqual,
    Total,
    Wins,
    Losses,
}

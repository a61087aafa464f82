namespace Welrenia.Avalon.Communication.DataObject.Web;

/// <summary>
/// Values are implicit (0, 1, 2), so reordering members changes their meaning.
/// </summary>
public enum ENumberMatchType
{
    Equals,
    GreaterThanOrEqual,
    LessThanOrEqual,
}

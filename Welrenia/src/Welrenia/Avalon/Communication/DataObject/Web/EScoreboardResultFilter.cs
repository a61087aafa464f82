/*
 * Scoreboard result filter; Any is 0, so it is the default.
 */
namespace Welrenia.Avalon.Communication.DataObject.Web;

public enum EScoreboardResultFilter
{
    Any,
    Win,
    Loss,
}

/*
 * Display modes for the profile comment area, from scoreboard to popout browser.
 */
namespace Welrenia.Avalon.Client.View.Profile;

public enum EProfileCommentViewMode
{
    Scoreboard,
    ProfileComments,
    ProfileLikes,
    PopoutBrowser,
    ScoreboardRatingDropDown
}

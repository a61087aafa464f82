/*
 * Actions a chat message can trigger, numbered 0 to 5.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public enum EChatMessageAction
{
    LobbyInvite = 0,
    OpenProfile = 1,
    OpenScoreboard = 2,
    OpenLink = 3,
    DraftSuggestPick = 4,
    ReplaySuggest = 5,
}

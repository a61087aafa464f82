/*
 * Home view modes, with None at -1 so that Home starts at zero.
 */
namespace Welrenia.Avalon.Client.View.Home;

public enum EHomeViewMode
{
    None = -1,
    Home,
    Classes,
    Profile,
    Observe,
    Lobby
}

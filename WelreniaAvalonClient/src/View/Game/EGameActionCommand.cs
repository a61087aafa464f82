/*
 * Lists game action commands, from launching, hidden or not, to logging out and exiting.
 */
namespace Welrenia.Avalon.Client.View.Game;

internal enum EGameActionCommand
{
    LaunchGame,
    Logout,
    CharacterSelect,
    ExitGame,
    LaunchGameHidden
}

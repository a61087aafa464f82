/*
 * Lists main window actions; members take implicit integer values 0 through 7 in declaration
 * order.
 */
namespace Welrenia.Avalon.Client;

public enum EMainWindowAction
{
    FocusWindow,
    ExitApp,
    CharacterSelect,
    ExitGame,
    AcceptQueue,
    DeclineQueue,
    AvalonFullscreen,
    LaunchOptions
}

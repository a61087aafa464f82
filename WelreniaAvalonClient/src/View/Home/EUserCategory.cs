/*
 * Categories a user can fall under: grouped, friend, online or offline.
 */
namespace Welrenia.Avalon.Client.View.Home;

public enum EUserCategory
{
    None,
    Grouped,
    Friend,
    Online,
    Offline
}

/*
 * Views a client can subscribe to: the lobby list or the observer list.
 */
namespace RalvoZa.Controllers.Group;

public enum EViewSubscription
{
    LobbyList,
    ObserverList
}

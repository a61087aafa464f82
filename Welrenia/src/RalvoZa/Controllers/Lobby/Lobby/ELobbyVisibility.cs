/*
 * Lobby visibility levels, from Public (0) through Friends to Private (2).
 */
namespace RalvoZa.Controllers.Lobby.Lobby;

public enum ELobbyVisibility
{
    Public = 0,
    Friends = 1,
    Private = 2,
}

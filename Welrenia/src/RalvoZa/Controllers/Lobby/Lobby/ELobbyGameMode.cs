/*
 * Lobby game modes: Captain_Draft is 0 and Teams is 1.
 */
namespace RalvoZa.Controllers.Lobby.Lobby;

public enum ELobbyGameMode
{
    Captain_Draft,
    Teams
}

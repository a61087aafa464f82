/*
 * Match series lengths whose values equal the maximum game count.
 */
namespace RalvoZa.Controllers.Lobby.Lobby;

public enum ELobbyTournamentMode
{
    Best_Of_1 = 1,
    Best_Of_3 = 3,
    Best_Of_5 = 5,
}

/*
 * Contract for a lobby: id, owner, int name, Discord and game settings, and member id lists for
 * all, invited, blue and red players.
 */
using System;
using System.Collections.Generic;

namespace RalvoZa.Controllers.Lobby.Lobby;

public interface ILobby
{
    LobbyDiscordSettings LobbyDiscordSettings { get; set; }
    Guid LobbyId { get; set; }
    int LobbyName { get; set; }
    Guid LobbyOwnerId { get; set; }
    LobbySettings LobbySettings { get; set; }
    List<Guid> Members { get; set; }
    List<Guid> InvitedMembers { get; set; }
    List<Guid> BlueMembers { get; set; }
    List<Guid> RedMembers { get; set; }
}

/*
 * Per-user settings contract holding a single friends-only invite flag.
 */
namespace RalvoZa.Controllers.Game.Game;

public interface IAvalonUserSettings
{
    public bool IsOnlyAcceptInviteFromFriend { get; set; }
}

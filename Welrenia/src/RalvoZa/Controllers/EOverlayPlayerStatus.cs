/*
 * Player status values for an overlay; Alive is 0, so it is the default.
 */
namespace RalvoZa.Controllers;

public enum EOverlayPlayerStatus
{
    Alive = 0,
    Dead = 1,
    Mezzed = 2,
    Stunned = 3,
    Rooted = 4,
    Diseased = 5,
    Nearsighted = 6,
}

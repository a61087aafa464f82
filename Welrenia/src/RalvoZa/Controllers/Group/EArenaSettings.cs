/*
 * Combinable arena setting flags; for example, Ranked | Classic gives 18.
 */
using System;

namespace RalvoZa.Controllers.Group;

[Flags]
public enum EArenaSettings
{
    None = 0,
    Ranked = 2,
    Unranked = 4,
    Skirmish = 8,
    Classic = 16,
    RvR = 32,
}

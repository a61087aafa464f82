/*
 * Bit flag queue types combinable with OR, so RvR and Skirmish together equal 20.
 */
using System;

namespace Welrenia.Avalon.Client.View.Home;

[Flags]
public enum EQueueSettings
{
    None      = 0,
    Standard  = 2,
    RvR       = 4,
    Classic   = 8,
    Skirmish  = 16,
    AllPick   = 32
}

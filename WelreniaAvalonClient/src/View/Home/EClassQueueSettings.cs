/*
 * Bit flag class roles for queueing, combinable with OR, so Caster and Tank together equal 24.
 */
using System;

namespace Welrenia.Avalon.Client.View.Home;

[Flags]
public enum EClassQueueSettings
{
    None        = 0,
    HardSupport = 2,
    SoftSupport = 4,
    Caster      = 8,
    Tank        = 16    
}

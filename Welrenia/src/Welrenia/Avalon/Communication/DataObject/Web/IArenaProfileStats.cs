/*
 * Contract for a profile's total wins, total losses and optional first-match time.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.Web;

public interface IArenaProfileStats
{
    public DateTimeOffset? FirstMatch { get; set; }
    public int TotalLosses { get; set; }
    public int TotalWins { get; set; }
}

/*
 * Contract for a captain's arena record: nickname, first-play time, win and loss counts, set
 * results, and when the row was last updated.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DOL.Controllers;

public interface IAvalonCaptain
{
    public string ArenaNickname { get; set; }
    public DateTime FirstPlayed { get; set; }
    public int Losses { get; set; }
    public int SetLosses { get; set; }
    public int SetVictorys { get; set; }
    public int Wins { get; set; }
    public DateTime LastTimeRowUpdated { get; set; }
}

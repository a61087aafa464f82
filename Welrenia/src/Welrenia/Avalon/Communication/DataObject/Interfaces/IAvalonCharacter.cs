/*
 * Contract for a game character: name, last name, guild id, last-played time, and class, realm,
 * region and page held as integers.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IAvalonCharacter
{
    public int Class { get; set; }
    public string GuildID { get; set; }
    public string LastName { get; set; }
    public DateTime LastPlayed { get; set; }
    public string Name { get; set; }
    public int Page { get; set; }
    public int Realm { get; set; }
    public int Region { get; set; }
}

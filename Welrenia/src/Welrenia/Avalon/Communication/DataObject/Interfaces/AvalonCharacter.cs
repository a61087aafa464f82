namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

/// <summary>
/// Character as synced between client and service; Class and Realm are numeric ids.
/// </summary>
public class AvalonCharacter : IApiAvalonCharacter, IAvalonCharacter
{
    public string Spec { get; set; }

    public int Page { get; set; }

    public string Name { get; set; }

    public string LastName { get; set; }

    public string GuildID { get; set; }

    public int Class { get; set; }

    public int Realm { get; set; }

    public int Region { get; set; }

    /// <summary>
    /// Represents the last time the client sent an updates character to the server
    /// </summary>
    public DateTime LastPlayed { get; set; }
}

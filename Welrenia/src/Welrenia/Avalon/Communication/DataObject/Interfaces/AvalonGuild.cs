/*
 * Guild record implementing IGuild with only settable properties; it keeps both a string GuildID
 * and a ushort ID, alongside names, emblem, messages, realm points and a default flag.
 */
using Newtonsoft.Json;

namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public class AvalonGuild : IGuild
{
    public string GuildName { get; set; }

    public int Emblem { get; set; }

    public string GuildID { get; set; }

    public ushort ID { get; set; }

    public string Motd { get; set; }

    public string Name { get; set; }

    public string Omotd { get; set; }

    public long RealmPoints { get; set; }

    public bool IsDefault { get; set; }
}

/*
 * Contract for a guild: a string GuildID and a numeric ID, name, emblem, two messages and realm
 * points.
 */
namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IGuild
{
    public int Emblem { get; set; }
    public string GuildID { get; set; }
    public ushort ID { get; set; }
    public string Motd { get; set; }
    public string Name { get; set; }
    public string Omotd { get; set; }
    public long RealmPoints { get; set; }
}

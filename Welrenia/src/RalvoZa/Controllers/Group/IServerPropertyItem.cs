/*
 * Contract for a server property entry: key, value, default and description, with category,
 * password and boolean markers.
 */
namespace RalvoZa.Controllers.Group;

public interface IServerPropertyItem
{
    public string Default { get; set; }
    public string Description { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    bool IsPassword { get; set; }
    string Category { get; set; }
    bool IsBoolean { get; set; }
}

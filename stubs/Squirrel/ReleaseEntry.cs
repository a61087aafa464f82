// Stand-in for the Squirrel library (Squirrel.ReleaseEntry): written from this client's callers.
using System;
using System.Text.RegularExpressions;

namespace Squirrel;

/// <summary>
/// One line of a RELEASES feed: "SHA1 filename size", with filename
/// "{PackageName}-{Version}-full.nupkg" or "...-delta.nupkg".
/// </summary>
public class ReleaseEntry
{
    private static readonly Regex FileNamePattern =
        new Regex(@"^(?<name>.+?)-(?<version>\d+(\.\d+){1,2}(-[0-9A-Za-z.\-]+?)?)-(?<kind>full|delta)\.nupkg$", RegexOptions.IgnoreCase);

    private ReleaseEntry(string sha1, string filename, string packageName, SemanticVersion version, bool isDelta)
    {
        SHA1 = sha1;
        Filename = filename;
        PackageName = packageName;
        Version = version;
        IsDelta = isDelta;
    }

    public string SHA1 { get; }

    public string Filename { get; }

    public string PackageName { get; }

    public SemanticVersion Version { get; }

    public bool IsDelta { get; }

    /// <summary>
    /// Parses one feed line; null for a blank line or one that does not fit the format.
    /// </summary>
    public static ReleaseEntry ParseReleaseEntry(string line)
    {
        var fields = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (fields.Length != 3 || !long.TryParse(fields[2], out _))
        {
            return null;
        }

        var filename = Uri.UnescapeDataString(fields[1]);
        var match = FileNamePattern.Match(filename);
        if (!match.Success)
        {
            return null;
        }

        return new ReleaseEntry(fields[0], filename, match.Groups["name"].Value,
            SemanticVersion.Parse(match.Groups["version"].Value),
            string.Equals(match.Groups["kind"].Value, "delta", StringComparison.OrdinalIgnoreCase));
    }
}

// Stand-in for the Squirrel library (Squirrel.SemanticVersion): written from this client's callers.
using System;
using System.Linq;

namespace Squirrel;

/// <summary>
/// A version such as 1.2.3 or 1.2.3-beta1, compared and tested for equality by value. A version
/// with a pre-release label comes before the same version without one.
/// </summary>
public class SemanticVersion : IComparable<SemanticVersion>, IEquatable<SemanticVersion>
{
    public SemanticVersion(int major, int minor, int patch, string release = null)
    {
        Version = new Version(major, minor, patch);
        Release = release ?? string.Empty;
    }

    public Version Version { get; }

    public string Release { get; }

    /// <summary>
    /// Reads "major.minor[.patch][-release][+metadata]"; the metadata is dropped.
    /// </summary>
    public static SemanticVersion Parse(string text)
    {
        var withoutMetadata = text.Trim().Split('+')[0];
        var dash = withoutMetadata.IndexOf('-');
        var core = dash < 0 ? withoutMetadata : withoutMetadata.Substring(0, dash);
        var release = dash < 0 ? null : withoutMetadata.Substring(dash + 1);
        var parts = core.Split('.').Select(int.Parse).ToArray();
        if (parts.Length < 2 || parts.Length > 3)
        {
            throw new FormatException($"'{text}' is not a semantic version.");
        }

        return new SemanticVersion(parts[0], parts[1], parts.Length > 2 ? parts[2] : 0, release);
    }

    internal static bool TryParse(string text, out SemanticVersion version)
    {
        try
        {
            version = Parse(text);
            return true;
        }
        catch (Exception e) when (e is FormatException || e is OverflowException)
        {
            version = null;
            return false;
        }
    }

    public int CompareTo(SemanticVersion other)
    {
        if (other is null)
        {
            return 1;
        }

        var result = Version.CompareTo(other.Version);
        if (result != 0 || Release == other.Release)
        {
            return result;
        }

        if (Release.Length == 0 || other.Release.Length == 0)
        {
            return Release.Length == 0 ? 1 : -1;
        }

        return string.CompareOrdinal(Release, other.Release);
    }

    public bool Equals(SemanticVersion other)
    {
        return CompareTo(other) == 0;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as SemanticVersion);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Version, Release);
    }

    public override string ToString()
    {
        return Release.Length == 0 ? Version.ToString() : $"{Version}-{Release}";
    }

    public static bool operator ==(SemanticVersion left, SemanticVersion right)
    {
        return left is null ? right is null : left.Equals(right);
    }

    public static bool operator !=(SemanticVersion left, SemanticVersion right)
    {
        return !(left == right);
    }

    public static bool operator <(SemanticVersion left, SemanticVersion right)
    {
        return left is null ? !(right is null) : left.CompareTo(right) < 0;
    }

    public static bool operator >(SemanticVersion left, SemanticVersion right)
    {
        return right < left;
    }
}

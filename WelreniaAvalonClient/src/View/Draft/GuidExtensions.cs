using System;

namespace Welrenia.Avalon.Client.View.Draft;

public static class GuidExtensions
{
    /// <summary>
    /// The first eight hex digits of the id, shown where a player has no resolved name.
    /// </summary>
    public static string ShortGuid(this Guid guid)
    {
        return guid.ToString("N").Substring(0, 8);
    }
}

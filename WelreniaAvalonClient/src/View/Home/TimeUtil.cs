/*
 * Turns an elapsed TimeSpan into a short relative label, picking the largest unit that applies.
 */
using System;

namespace Welrenia.Avalon.Client.View.Home;

public static class TimeUtil
{
    public static string PeriodOfTimeOutput(this TimeSpan span, int level = 0, bool recursive = false,
        bool showSeconds = false)
    {
        // Years and months are whole days divided by 365 or 30 and rounded down. For example, 400
        // days gives 1y and 95 days gives 3mo, while exactly 30 days falls through to 30d.
        if (span.Days >= 365)
        {
            var years = Convert.ToInt32(Math.Floor(span.Days / 365.0));
            return $"{years}y ago";
        }

        if (span.Days > 30)
        {
            var months = Convert.ToInt32(Math.Floor(span.Days / 30.0));
            return $"{months}mo ago";
        }

        // -days
        if (span.Days > 0)
            return $"{span.Days}d ago";

        // -hours
        if (span.Hours > 0)
            return $"{span.Hours}h ago";

        // -minutes
        if (span.Minutes > 0)
            return $"{span.Minutes}m ago";

        if (span.Seconds > 5)
            return $"{span.Seconds}s ago";

        // Spans of five seconds or less, including negative spans, become "just now".
        if (span.Seconds <= 5)
            return "just now";

        return string.Empty;
    }
}

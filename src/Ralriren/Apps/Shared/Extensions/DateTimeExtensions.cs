/*
 * Formats times of day as 12-hour strings and builds a DateTime on today's local date from seconds
 * since midnight; the seconds-to-string helper chains FromSeconds into the framework's short-time
 * format.
 */
namespace Ralriren.Apps.Shared.Extensions;

public static class DateTimeExtensions
{
    public static string ToShortTime(this DateTime dt)
    {
        // Hour 0 maps to 12 AM and hour 13 maps to 1 PM.
        int hr = dt.Hour % 12;
        if ( hr == 0 )
        {
            hr = 12;
        }

        return $"{hr}:{dt.Minute:00} {(dt.Hour >= 12 ? "PM" : "AM")}";
    }


    public static DateTime FromSeconds(int secondsSinceMidnight)
    {
        int secondsRemaining;
        // For example, 45296 seconds gives 12 hours with 176 left over, which then splits into 2
        // minutes and 56 seconds.
        var hours = Math.DivRem(secondsSinceMidnight, 3600, out secondsRemaining);
        var minutes = Math.DivRem(secondsRemaining, 60, out secondsRemaining);

        var now = DateTime.Now;
        return new DateTime(now.Year, now.Month, now.Day, hours, minutes, secondsRemaining);
    }


    public static string ToUniversalTimeString(this DateTime? dt)
    {
        if ( dt == null )
        {
            return string.Empty;
        }

        DateTime fdt = (DateTime)dt;
        fdt = fdt.ToUniversalTime();
        return fdt.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
    }

    public static string ConvertSecondsToShortTimeString(int secondsSinceMidnight)
    {
        return FromSeconds(secondsSinceMidnight).ToShortTimeString();
    }
}

using System.Globalization;

namespace Ralriren.Apps.Shared.Services.Utilities;

/// <summary>
/// Compares answer texts by what they hold: numbers as numbers, dates as dates, other text
/// alphabetically.
/// </summary>
public static class ValueParser
{
    /// <summary>
    /// Negative when a comes first, 0 when equal, positive when b comes first. Numbers are read in
    /// the invariant culture; null or empty text comes before any other.
    /// </summary>
    public static int CompareValues(string? a, string? b)
    {
        if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            return (string.IsNullOrEmpty(a) ? 0 : 1) - (string.IsNullOrEmpty(b) ? 0 : 1);

        if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double numberA)
            && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out double numberB))
            return numberA.CompareTo(numberB);

        if (DateTime.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateA)
            && DateTime.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateB))
            return dateA.CompareTo(dateB);

        return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
    }
}

using System.Text.RegularExpressions;

namespace Ralriren.Apps.Shared.Utilities;

public static class EmailUtil
{
    /// <summary>
    /// One "@" with text before it and a dotted domain after it, and no spaces, e.g.
    /// "name@example.com".
    /// </summary>
    public static bool IsValidEmail(string email)
    {
        return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
    }
}

/*
 * Strips an access code down to letters and digits, treating null as empty and logging any
 * exception before returning an empty string.
 */
namespace Ralriren.Apps.Shared.Extensions;

using Logging;
public static class AccessCodeExtensions
{
    public static string SanitizeAccessCode(string accessCode)
    {
        try
        {
            accessCode ??= "";
            return new string(Array.FindAll(accessCode.ToCharArray(), c => char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c))).Trim();
        }
        catch (Exception ex) { Logger.Error("Sanitize Access Code", ex); return ""; }
    }
}

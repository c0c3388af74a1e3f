/*
 * Joins a base URI and a sub-path with one forward slash, trimming slashes of both kinds at the
 * seam; exceptions are logged and yield null.
 */
using Ralriren.Apps.Shared.Logging;

namespace Ralriren.Apps.Shared.Extensions;

public static class UriExtensions
{
    public static string? AppendUriSubPath(this string uri, string path)
    {
        try
        {
            uri = uri.TrimEnd('\\', '/');
            if ( path.Length > 0 )
            {
                path = path.TrimStart('\\', '/').TrimEnd('\\', '/');
                return uri + "/" + path;
            }


            return uri;
        }
        catch ( Exception ex )
        {
            Logger.Error("UriExtensions::AppendUriSubPath failed.", ex);
        }

        return null;
    }
}

namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// The kind of a route part. The app names no value; the server sends them as numbers.
/// </summary>
public enum RoutePartType
{
}

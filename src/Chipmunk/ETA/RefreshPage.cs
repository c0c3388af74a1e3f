namespace Chipmunk.ETA;

/// <summary>
/// The pages that register a refresh task with ETARefresher.
/// </summary>
public enum RefreshPage
{
    ETA,
    Alerts,
    Map
}

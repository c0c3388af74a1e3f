namespace Ralriren.Apps.Shared.Utilities;

/// <summary>
/// The unit route times are shown in.
/// </summary>
public enum TimeUnit
{
    Seconds,
    Minutes,
    Hours
}

namespace Ralriren.Apps.Shared.Utilities;

/// <summary>
/// Distances shown in metres and kilometres, or in feet and miles.
/// </summary>
public enum TurnsDistanceUnit
{
    Metric,
    Imperial
}

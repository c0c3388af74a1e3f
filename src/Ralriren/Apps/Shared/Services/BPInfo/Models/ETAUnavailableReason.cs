namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// Why a stop has no ETA; Unknown (0) means the ETA is available.
/// </summary>
public enum ETAUnavailableReason
{
    Unknown = 0,
    BusNotReporting,
    NotScheduledToRun,
    RouteFinished,
    TooFarFromBusStop,
    OneHourUntilRunStart,
    IncompatibleETAMethod
}

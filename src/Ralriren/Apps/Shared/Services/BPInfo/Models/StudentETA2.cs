using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Utilities;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// Radius ETA for one student's stop: the bus's position, heading and recent path, the seconds
/// until it arrives, and why there is no ETA when there is none.
/// </summary>
public class StudentETA2
{
    public Guid StudentGuid { get; set; }
    public string StudentName { get; set; }
    public Guid StopGuid { get; set; }
    public Guid StopRunVGuid { get; set; }
    public string StopDescription { get; set; }
    public double StopLatitude { get; set; }
    public double StopLongitude { get; set; }
    public string SchoolStopDescription { get; set; }
    public string SchoolStopServicedText { get; set; }
    public double SchoolLatitude { get; set; }
    public double SchoolLongitude { get; set; }
    public double BusLatitude { get; set; }
    public double BusLongitude { get; set; }
    public int BusHeading { get; set; }
    public List<BusPathPoint> BusPath { get; set; }
    public string AVLVehicleID { get; set; }
    public string RouteID { get; set; }
    public DateTime PlannedRunStartTime { get; set; }
    /// <summary>
    /// Seconds from now until the bus reaches the stop.
    /// </summary>
    public double ETATime { get; set; }
    public bool ETAAvailable { get; set; }
    public ETAUnavailableReason UnavailableReason { get; set; }
    public bool DefinitelyServiced { get; set; }
    public DateTime? ServicedTime { get; set; }

    /// <summary>
    /// The line shown for this stop. An ETA is given only while the bus is within radiusMeters of
    /// the stop; a serviced stop shows when it was serviced, and a stop with no ETA shows why.
    /// </summary>
    public ETAMessage DetermineETAMessage(int radiusMeters)
    {
        if (DefinitelyServiced)
        {
            string servicedAt = ServicedTime.HasValue ? " (" + ServicedTime.Value.ToString("h:mm tt") + ")" : "";
            return new ETAMessage(Translations.StopAlreadyServiced + servicedAt, false);
        }

        switch (UnavailableReason)
        {
            case ETAUnavailableReason.Unknown:
                if (!ETAAvailable)
                    return new ETAMessage(Translations.ETAUnavailable, true);
                if (ETATime <= 0)
                    return new ETAMessage(Translations.StopMayHaveBeenServiced, false);
                if (DistanceUtil.LatLongIsValid(BusLatitude, BusLongitude) && DistanceUtil.LatLongIsValid(StopLatitude, StopLongitude)
                    && DistanceUtil.DistanceMeters(StopLatitude, StopLongitude, BusLatitude, BusLongitude) > radiusMeters)
                    return new ETAMessage(Translations.BusIsTooFarAwayForETA, true);
                return ArrivalMessage();
            case ETAUnavailableReason.TooFarFromBusStop:
                return new ETAMessage(Translations.BusIsTooFarAwayForETA, true);
            case ETAUnavailableReason.OneHourUntilRunStart:
                return new ETAMessage(Translations.BusRouteStartsAt + " " + PlannedRunStartTime.ToString("h:mm tt"), false);
            case ETAUnavailableReason.BusNotReporting:
                return new ETAMessage(Translations.ETAUnavailableBusNotReporting, true);
            case ETAUnavailableReason.NotScheduledToRun:
                return new ETAMessage(Translations.ETAUnavailableBusNotScheduled, true);
            case ETAUnavailableReason.RouteFinished:
                return new ETAMessage(Translations.ETAUnavailableRouteFinished, true);
            default:
                return new ETAMessage(Translations.ETAUnavailable, true);
        }
    }

    /// <summary>
    /// "Bus Due (8:01 AM)" within a minute, otherwise e.g. "ETA 1 Hours 5 Minutes (9:06 AM)".
    /// </summary>
    private ETAMessage ArrivalMessage()
    {
        TimeSpan eta = TimeSpan.FromSeconds(ETATime);
        string arrival = " (" + (DateTime.Now + eta).ToString("h:mm tt") + ")";

        if (ETATime <= 60)
            return new ETAMessage(Translations.BusDue + arrival, false, eta);

        int minutes = (int)Math.Round(eta.TotalMinutes);
        string text = Translations.ETA + " ";
        if (minutes >= 60)
            text += (minutes / 60) + " " + Translations.Hours + " ";
        if (minutes % 60 > 0)
            text += (minutes % 60) + " " + (minutes % 60 == 1 ? Translations.Minute : Translations.Minutes);
        return new ETAMessage(text.TrimEnd() + arrival, false, eta);
    }
}

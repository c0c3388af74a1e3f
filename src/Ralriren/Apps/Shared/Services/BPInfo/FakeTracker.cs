/*
 * Simulates bus tracking for a demo by building service alerts, subscriber radius settings and
 * per-student ETA records for one of two regional scenarios picked at construction. One student
 * per scenario gets a moving bus: DeterminePoints walks a hard-coded path by elapsed wall time
 * since dtStart, one point every 9.9 seconds, and restarts the tour when the path runs out. The
 * other students get fixed positions and fixed unavailable reasons. GetDemoETAs is the entry point
 * and pairs alerts with ETAs, using GetChipmunkUserSettings when the caller supplies none. Prompt
 * flags record whether the within-radius popup was already shown, so it fires once per approach.
 */
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Models;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using static Ralriren.Apps.Shared.Localization.Translations;

namespace Ralriren.Apps.Shared.Services.BPInfo;

/// <summary>
/// An instance holds per-tour state (dtStart and OliviaPrompted), but bAlbertPrompted is static, so
/// every instance shares that prompt flag.
/// </summary>
public class FakeTracker
{
    #region observations

    /// <summary>
    /// Identity and stop position for the first student in the Canadian set. The settings builders
    /// use the student and BSRV guids as RadiusDistance keys, and the ETA builders read those keys
    /// back from the same fields. A change here therefore moves both sides together, but only while
    /// the fields are not reassigned at runtime.
    /// </summary>
    public static Guid AlbertStudent = new("AFBC0327-F670-E911-96A4-00155D1D7170");
    public static Guid AlbertStop = new("BFBC0327-F670-E911-96A4-00155D1D7170");
    public static Guid AlbertBSRV = new("CFBC0327-F670-E911-96A4-00155D1D7170");

    public static double AlbertStopLatitude = 43.575714;
    public static double AlbertStopLongitude = -79.72206;

    public static Guid RebeccaStudent = new("AFBC0325-F670-E911-96A4-00155D1D7170");
    public static Guid RebeccaStop = new("BFBC0325-F670-E911-96A4-00155D1D7170");
    public static Guid RebeccaBSRV = new("CFBC0325-F670-E911-96A4-00155D1D7170");

    public static double RebeccaStopLatitude = 43.575714;
    public static double RebeccaStopLongitude = -79.72206;

    public static Guid NickStudent = new("AFBC0326-F670-E911-96A4-00155D1D7170");
    public static Guid NickStop = new("BFBC0326-F670-E911-96A4-00155D1D7170");
    public static Guid NickBSRV = new("CFBC0326-F670-E911-96A4-00155D1D7170");

    public static double NickStopLatitude = 43.575714;
    public static double NickStopLongitude = -79.72206;

    /// <summary>
    /// US set, built the same way. Settings and ETA lookups use these fields as matching dictionary
    /// keys, exactly as the Canadian set does.
    /// </summary>
    public static Guid OliviaStudent = new("AFBC0327-F670-E911-96A4-00155D1D7170");
    public static Guid OliviaStop = new("BFBC0327-F670-E911-96A4-00155D1D7170");
    public static Guid OliviaBSRV = new("CFBC0327-F670-E911-96A4-00155D1D7170");

    public static double OliviaStopLatitude = 25.728582;
    public static double OliviaStopLongitude = -80.373833;

    public static Guid NoahStudent = new("AFBC0325-F670-E911-96A4-00155D1D7170");
    public static Guid NoahStop = new("BFBC0325-F670-E911-96A4-00155D1D7170");
    public static Guid NoahBSRV = new("CFBC0325-F670-E911-96A4-00155D1D7170");
    public static double NoahStopLatitude = 25.737227;
    public static double NoahStopLongitude = -80.365266;

    public static Guid LucasStudent = new("AFBC0326-F670-E911-96A4-00155D1D7170");
    public static Guid LucasStop = new("BFBC0326-F670-E911-96A4-00155D1D7170");
    public static Guid LucasBSRV = new("CFBC0326-F670-E911-96A4-00155D1D7170");
    public static double LucasStopLatitude = 25.737227;
    public static double LucasStopLongitude = -80.365266;

    #endregion

    /// <summary>
    /// Start of the current simulated tour. DeterminePoints resets it when the path wraps, and
    /// every ETA builder derives PlannedRunStartTime from it.
    /// </summary>
    private DateTime dtStart;
    /// <summary>
    /// Selects the scenario everywhere it is read: alerts, default settings and which student set
    /// GetDemoETAs returns.
    /// </summary>
    public bool bCanDemo;

    /// <summary>
    /// dtStart should be the moment the demo begins, because the bus position is computed from the
    /// time elapsed since then.
    /// </summary>
    public FakeTracker(DateTime dtStart, bool isCanadaDemo)
    {
        this.dtStart = dtStart;
        bCanDemo = isCanadaDemo;
    }

    /// <summary>
    /// Wall-clock seconds each path point stays current. Progress comes from this value, not from
    /// the timestamps stored in the path points.
    /// </summary>
    const double IntervalSeconds = 9.9;

    /// <summary>
    /// Set once the within-radius prompt has been shown for the US moving student, and cleared
    /// whenever the bus is outside the radius.
    /// </summary>
    private bool OliviaPrompted;

    /// <summary>
    /// Both branches build the same three alerts (general, school, bus). Only the school title and
    /// the bus route title differ by scenario. Localized text comes from the statically imported
    /// Translations members.
    /// </summary>
    public List<Alert> GetDemoAlerts()
    {
        var alerts = new List<Alert>();
        if (bCanDemo)
        {
            alerts.Add(new Alert()
            {
                Title = SevereWeatherWarning,
                Message = TransportationMayBeDelayed,
                Type = AlertType.General
            });
            alerts.Add(new Alert()
            {
                Title = "Southwood Middle School closed today",
                Message = WaterMainBreak,
                Type = AlertType.School
            });
            alerts.Add(new Alert()
            {
                Title = "Route 012/SMS_004 AM",
                Message = Delayed1530Mins,
                Type = AlertType.Bus
            });
        }
        else
        {
            alerts.Add(new Alert()
            {
                Title = SevereWeatherWarning,
                Message = TransportationMayBeDelayed,
                Type = AlertType.General
            });
            alerts.Add(new Alert()
            {
                Title = WestlandClosedToday,
                Message = WaterMainBreak,
                Type = AlertType.School
            });
            alerts.Add(new Alert()
            {
                Title = "Route 012/WMS_004 AM",
                Message = Delayed1530Mins,
                Type = AlertType.Bus
            });
        }

        return alerts;
    }

    /// <summary>
    /// Builds default settings for the Canadian scenario. RadiusDistance is keyed first by student
    /// guid and then by BSRV guid, and the value is the radius in meters that GetAlbertSmithETA
    /// compares against the bus distance.
    /// </summary>
    public static ChipmunkUserSettings GetCanDemoRadiusSettings()
    {
        var settings = new ChipmunkUserSettings
        {
            SubscriberGuid = Guid.NewGuid(),
            RadiusUnitMetric = true,
            RadiusNotifications = true,
            AlertNotifications = true
        };

        // Every stop is scheduled on all five weekday letters, and its coordinates come from the
        // shared static fields.
        var s1 = new ChipmunkStudentStop
        {
            StudentGuid = AlbertStudent,
            BusStopRunV = AlbertBSRV,
            Latitude = AlbertStopLatitude,
            Longitude = AlbertStopLongitude,
            StopSchedule = "MTWRF"
        };

        var s2 = new ChipmunkStudentStop
        {
            StudentGuid = RebeccaStudent,
            BusStopRunV = RebeccaBSRV,
            Latitude = RebeccaStopLatitude,
            Longitude = RebeccaStopLongitude,
            StopSchedule = "MTWRF"
        };

        var s3 = new ChipmunkStudentStop
        {
            StudentGuid = NickStudent,
            BusStopRunV = NickBSRV,
            Latitude = NickStopLatitude,
            Longitude = NickStopLongitude,
            StopSchedule = "MTWRF"
        };

        settings.StudentStops = new List<ChipmunkStudentStop> { s1, s2, s3 };

        settings.RadiusDistance = new Dictionary<Guid, Dictionary<Guid, int>>();
        var r1 = new Dictionary<Guid, int>();
        var r2 = new Dictionary<Guid, int>();
        var r3 = new Dictionary<Guid, int>();

        // Radii of 700, 500 and 1000 meters. Only the first is read by the ETA code, through
        // GetAlbertSmithETA.
        r1[AlbertBSRV] = 700;
        r2[RebeccaBSRV] = 500;
        r3[NickBSRV] = 1000;

        settings.RadiusDistance[AlbertStudent] = r1;
        settings.RadiusDistance[RebeccaStudent] = r2;
        settings.RadiusDistance[NickStudent] = r3;

        settings.RadiusUnitMetric = true;
        return settings;
    }

    /// <summary>
    /// Builds default settings for the US scenario, with the same key layout as the Canadian
    /// builder.
    /// </summary>
    public static ChipmunkUserSettings GetUSDemoRadiusSettings()
    {
        var settings = new ChipmunkUserSettings
        {
            SubscriberGuid = Guid.NewGuid(),
            RadiusUnitMetric = true,
            RadiusNotifications = true,
            AlertNotifications = true
        };

        var s1 = new ChipmunkStudentStop
        {
            StudentGuid = OliviaStudent,
            BusStopRunV = OliviaBSRV,
            Latitude = OliviaStopLatitude,
            Longitude = OliviaStopLongitude,
            StopSchedule = "MTWRF"
        };

        var s2 = new ChipmunkStudentStop
        {
            StudentGuid = NoahStudent,
            BusStopRunV = NoahBSRV,
            Latitude = NoahStopLatitude,
            Longitude = NoahStopLongitude,
            StopSchedule = "MTWRF"
        };

        var s3 = new ChipmunkStudentStop
        {
            StudentGuid = LucasStudent,
            BusStopRunV = LucasBSRV,
            Latitude = LucasStopLatitude,
            Longitude = LucasStopLongitude,
            StopSchedule = "MTWRF"
        };

        settings.StudentStops = new List<ChipmunkStudentStop> { s1, s2, s3 };

        settings.RadiusDistance = new Dictionary<Guid, Dictionary<Guid, int>>();
        var r1 = new Dictionary<Guid, int>();
        var r2 = new Dictionary<Guid, int>();
        var r3 = new Dictionary<Guid, int>();

        // Integer casts truncate the scaled values: 500*1.6 gives 800, 375*1.6 gives 600 and
        // 1000*1.6 gives 1600. These are stored as the meter radii.
        r1[OliviaBSRV] = (int)(500 * 1.6);
        r2[NoahBSRV] = (int)(375 * 1.6);
        r3[LucasBSRV] = (int)(1000 * 1.6);

        settings.RadiusDistance[OliviaStudent] = r1;
        settings.RadiusDistance[NoahStudent] = r2;
        settings.RadiusDistance[LucasStudent] = r3;

        // Overrides the true set in the initializer, so GetOliviaJonesETA formats the prompt
        // distance with TurnsDistanceUnit.Imperial.
        settings.RadiusUnitMetric = false;
        return settings;
    }

    /// <summary>
    /// Maps elapsed time onto a path. It returns the prefix of points reached so far, the current
    /// position, the remaining ETA in seconds and the heading toward the next point. The path needs
    /// at least two points, because both the current index and the one after it are read.
    /// </summary>
    private (
        double busLatitude,
        double busLongitude,
        List<BusPathPoint> busPath,
        double ETATime,
        int BusHeading
        )
        DeterminePoints(DateTime dtNow, List<BusPathPoint> fullpath)
    {
        // The +1 keeps at least one point in the path. For example, 25 s elapsed gives 25/9.9 =
        // 2.52, which truncates to 2, so nIntervalPoint is 3.
        var nIntervalPoint = (int)((dtNow - dtStart).TotalSeconds / IntervalSeconds) + 1;
        // Reaching the last index would leave no next point for the bearing, so the tour restarts
        // before that happens. The reset of dtStart also shifts PlannedRunStartTime for any caller
        // that reads it after this call.
        if (nIntervalPoint >= fullpath.Count)
        {
            // restart the tour
            dtStart = dtNow;
            // Keeps the overshoot into the new tour. With 21 points and 200 s elapsed, 200/9.9
            // truncates to 20, so the index is 21, and 21 % 21 = 0, which is bumped to 1.
            nIntervalPoint = nIntervalPoint % fullpath.Count;
            if (nIntervalPoint == 0)
                nIntervalPoint = 1;
        }

        var busPath = new List<BusPathPoint>();

        // Remaining points times the interval. With 21 points and index 3, this gives (21-3)*9.9 =
        // 178.2 s.
        var ETATime = (fullpath.Count - nIntervalPoint) * IntervalSeconds;
        for (int i = 0; i < nIntervalPoint; i++)
        {
            busPath.Add(fullpath[i]);
        }

        // The bus sits on the last point reached (index nIntervalPoint-1), which is also the last
        // element of busPath.
        double busLatitude = fullpath[nIntervalPoint - 1].Latitude;
        double busLongitude = fullpath[nIntervalPoint - 1].Longitude;

        // Heading from the current point to the next one, truncated to whole degrees.
        var bearing = DistanceUtil.CalcBearing(busLatitude, busLongitude,
            fullpath[nIntervalPoint].Latitude, fullpath[nIntervalPoint].Longitude);

        return (busLatitude, busLongitude, busPath, ETATime, (int)bearing);
    }

    /// <summary>
    /// Distance in meters from the stop to the bus, using DistanceUtil. The result is only
    /// meaningful after the bus position has been filled in.
    /// </summary>
    private static double BusToStopMeters(StudentETA2 eta)
    {
        return DistanceUtil.DistanceMeters(eta.StopLatitude, eta.StopLongitude, eta.BusLatitude, eta.BusLongitude);
    }

    #region canada

    private (
        double busLatitude,
        double busLongitude,
        List<BusPathPoint> busPath,
        double ETATime,
        int BusHeading)
        AlbertStopPoints(DateTime dtNow)
    {
        // 21 points, rebuilt on each call with timestamps relative to dtNow. The last two points
        // share the stop's coordinates, so the bus can finish on the stop.
        var fullpath = new List<BusPathPoint>()
        {
            new(dtNow-new TimeSpan(0,0,30), 43.573452, -79.738840),
            new(dtNow-new TimeSpan(0,0,29), 43.574603, -79.737558),
            new(dtNow-new TimeSpan(0,0,28), 43.575643, -79.736366),
            new(dtNow-new TimeSpan(0,0,27), 43.578014, -79.733780),
            new(dtNow-new TimeSpan(0,0,26), 43.578305, -79.733458),
            new(dtNow-new TimeSpan(0,0,26), 43.578664, -79.733043),
            new(dtNow-new TimeSpan(0,0,25), 43.579191, -79.732424),
            new(dtNow-new TimeSpan(0,0,24), 43.580507, -79.731030),
            new(dtNow-new TimeSpan(0,0,23), 43.582036, -79.729316),
            new(dtNow-new TimeSpan(0,0,22), 43.581977, -79.728504),
            new(dtNow-new TimeSpan(0,0,21), 43.580581, -79.726795),
            new(dtNow-new TimeSpan(0,0,20), 43.579447, -79.725647),
            new(dtNow-new TimeSpan(0,0,19), 43.578304, -79.725929),
            new(dtNow-new TimeSpan(0,0,18), 43.576226, -79.728555),
            new(dtNow-new TimeSpan(0,0,17), 43.575378, -79.728490),
            new(dtNow-new TimeSpan(0,0,16), 43.574411, -79.727627),
            new(dtNow-new TimeSpan(0,0,15), 43.573800, -79.726784),
            new(dtNow-new TimeSpan(0,0,14), 43.574092, -79.726248),
            new(dtNow-new TimeSpan(0,0,13), 43.575250, -79.724154),
            new(dtNow-new TimeSpan(0,0,13), 43.575714, -79.722060),
            new(dtNow-new TimeSpan(0,0,13), 43.575714, -79.722060),
        };

        // DeterminePoints may reset dtStart here when the tour wraps.
        return DeterminePoints(dtNow, fullpath);
    }

    /// <summary>
    /// Returns a single-point path at a fixed position and a fixed 60 s ETA, whatever the time.
    /// </summary>
    private (
        double busLatitude,
        double busLongitude,
        List<BusPathPoint> busPath,
        double ETATime)
        RebeccaStopPoints(DateTime dtNow)
    {
        var fullpath = new List<BusPathPoint>()
        {
            new(dtNow, 43.540373, -79.671596)
        };

        return (43.540373, -79.671596, fullpath, 60);
    }

    // should be off the page. not enough data to estimate ETA
    private (double busLatitude, double busLongitude, List<BusPathPoint> busPath, double ETATime)
        NickStopPoints(DateTime dtNow)
    {
        var fullpath = new List<BusPathPoint>()
        {
        };

        // An empty path with an ETA of -1, and coordinates outside the valid latitude and
        // longitude ranges.
        return (999, 9999, fullpath, -1);
    }

    public StudentETA2 GetAlbertSmithETA(DateTime time, ChipmunkUserSettings settings)
    {
        // Indexes without a check, so the settings must contain this student and this BSRV, or a
        // KeyNotFoundException is thrown.
        var radiusMeters = settings.RadiusDistance[AlbertStudent][AlbertBSRV];
        var radiusOn = settings.RadiusNotifications;

        var s = new StudentETA2
        {
            StudentGuid = AlbertStudent,
            StopGuid = AlbertStop,
            StopRunVGuid = AlbertBSRV,
            StudentName = "Albert Smith",
            SchoolStopDescription = "West Heights Elementary",
            SchoolStopServicedText = "",
        };
        (s.BusLatitude, s.BusLongitude, s.BusPath, s.ETATime, s.BusHeading) = AlbertStopPoints(time);

        s.StopLatitude = AlbertStopLatitude;
        s.StopLongitude = AlbertStopLongitude;
        // Assigned after AlbertStopPoints, so a tour restart inside that call is already reflected
        // in dtStart.
        s.PlannedRunStartTime = dtStart + new TimeSpan(0, 1, 0);

        var dist = BusToStopMeters(s);
        // Inside the radius, the ETA is shown and a one-time prompt may fire. Outside it, the
        // reason depends on how much of the path remains.
        if (dist <= radiusMeters)
        {
            var turnsDU = new TurnsDisplayUnits(
                settings.RadiusUnitMetric
                    ? TurnsDistanceUnit.Metric
                    : TurnsDistanceUnit.Imperial,
                Ralriren.Apps.Shared.Utilities.TimeUnit.Minutes,
                0
            );

            // Formats the configured radius, not the measured distance, so the prompt always names
            // the radius value.
            turnsDU.RoundAndFormatDistance(radiusMeters, out _, out var formatted);

            // The non-short-circuit & evaluates both operands; the prompt needs the flag unset and
            // radius notifications on. The flag is set regardless of radiusOn, so turning
            // notifications on mid-approach does not trigger a late prompt.
            if (!bAlbertPrompted & radiusOn)
                UIUtil.InfoPrompt(
                    string.Format(YourBusIsAway, formatted),
                    "100 Sample Road");
            bAlbertPrompted = true;

            s.UnavailableReason = ETAUnavailableReason.Unknown;
            s.ETAAvailable = true;

            // ETATime below 30 means (21-n)*9.9 < 30, which holds from index 18 on, so the last
            // few points mark the stop as serviced at the current time.
            if (s.ETATime < 30)
            {
                s.DefinitelyServiced = true;
                s.ServicedTime = time;
            }
        }
        else
        {
            // Outside the radius, an ETA below 120 s holds from index 9 on, because (21-9)*9.9 =
            // 118.8. Earlier points report OneHourUntilRunStart without ETAAvailable.
            if (s.ETATime < 120)
            {
                bAlbertPrompted = false;
                s.UnavailableReason = ETAUnavailableReason.TooFarFromBusStop;
                s.ETAAvailable = true;
            }
            else
            {
                bAlbertPrompted = false;
                s.UnavailableReason = ETAUnavailableReason.OneHourUntilRunStart;
            }
        }

        return s;
    }

    /// <summary>
    /// A static snapshot: the bus position and reason are fixed, and the time argument is not read.
    /// Only PlannedRunStartTime moves, through dtStart.
    /// </summary>
    public StudentETA2 GetRebeccaSmithETA(DateTime time)
    {
        var s = new StudentETA2
        {
            StudentGuid = RebeccaStudent,
            StopGuid = RebeccaStop,
            StopRunVGuid = RebeccaBSRV,
            StudentName = "Rebecca Smith",
            SchoolStopDescription = "Central High School",
            SchoolStopServicedText = "Not serviced yet",
            StopLatitude = RebeccaStopLatitude,
            StopLongitude = RebeccaStopLongitude,
            BusLatitude = 43.528593,
            BusLongitude = -79.664756,
            PlannedRunStartTime = dtStart + new TimeSpan(0, 1, 0),
            UnavailableReason = ETAUnavailableReason.TooFarFromBusStop,
        };

        return s;
    }

    /// <summary>
    /// Also a static snapshot, reporting BusNotReporting with bus coordinates outside the valid
    /// ranges.
    /// </summary>
    public StudentETA2 GetNickSmithETA(DateTime time)
    {
        var s = new StudentETA2
        {
            StudentGuid = NickStudent,
            StopGuid = NickStop,
            StopRunVGuid = NickBSRV,
            StudentName = "Nick Smith",
            SchoolStopDescription = "Southwood Middle School",
            SchoolStopServicedText = "Not serviced yet",
            StopLatitude = NickStopLatitude,
            StopLongitude = NickStopLongitude,
            BusLatitude = 999, //just out of bounds - could not locate bus
            BusLongitude = 999,
            PlannedRunStartTime = dtStart + new TimeSpan(0, 1, 0),
            UnavailableReason = ETAUnavailableReason.BusNotReporting
        };

        return s;
    }

    /// <summary>
    /// The order of the list is the moving student, then the fixed-position student, then the
    /// non-reporting student.
    /// </summary>
    public List<StudentETA2> GetCanETAs(DateTime time, ChipmunkUserSettings settings)
    {
        return new List<StudentETA2>()
        {
            GetAlbertSmithETA(time, settings),
            GetRebeccaSmithETA(time),
            GetNickSmithETA(time)
        };
    }

    #endregion

    #region US

    private (
        double busLatitude,
        double busLongitude,
        List<BusPathPoint> busPath,
        double ETATime,
        int BusHeading
        )
        OliviaStopPoints(DateTime dtNow)
    {
        // 39 points, of which the first 20 lie before reaching the stop coordinates at index 20.
        var fullpath = new List<BusPathPoint>()
        {
            new(dtNow - new TimeSpan(0, 4, 30), 25.717189576312215, -80.3826452230243),
            new(dtNow - new TimeSpan(0, 4, 00), 25.71989605664512, -80.38270959603543),
            new(dtNow - new TimeSpan(0, 3, 30), 25.722003202267285, -80.38277396904655),
            new(dtNow - new TimeSpan(0, 3, 00), 25.722873113884635, -80.38285979972807),
            new(dtNow - new TimeSpan(0, 2, 30), 25.72291177647549, -80.381658170187),
            new(dtNow - new TimeSpan(0, 2, 00), 25.72298910161953, -80.38062820200892),
            new(dtNow - new TimeSpan(0, 1, 30), 25.723646363313915, -80.3805638289978),
            new(dtNow - new TimeSpan(0, 1, 13), 25.72368502565341, -80.38198003524263),
            new(dtNow - new TimeSpan(0, 1, 11), 25.725270170750523, -80.38210878126489),
            new(dtNow - new TimeSpan(0, 1, 10), 25.726352696723534, -80.38208732359452),
            new(dtNow - new TimeSpan(0, 1, 09), 25.726391358183157, -80.3807354903608),
            new(dtNow - new TimeSpan(0, 1, 08), 25.7270292704523, -80.38062820200892),
            new(dtNow - new TimeSpan(0, 1, 07), 25.727087262409004, -80.37839660433336),
            new(dtNow - new TimeSpan(0, 1, 06), 25.727125923629806, -80.37693748274776),
            new(dtNow - new TimeSpan(0, 1, 05), 25.727203246033678, -80.3757143955363),
            new(dtNow - new TimeSpan(0, 1, 04), 25.72719615525825, -80.37547736572635),
            new(dtNow - new TimeSpan(0, 1, 3), 25.728718429936208, -80.37552028106711),
            new(dtNow - new TimeSpan(0, 1, 2), 25.729747766530696, -80.37557928966065),
            new(dtNow - new TimeSpan(0, 1, 1), 25.72981542214498, -80.37484972886784),
            new(dtNow - new TimeSpan(0, 1, 0), 25.728612112972705, -80.37476926260393),
            new(dtNow - new TimeSpan(0, 0, 30), 25.728582, -80.373833),
            new(dtNow - new TimeSpan(0, 0, 29), 25.728614, -80.372861),
            new(dtNow - new TimeSpan(0, 0, 28), 25.728912, -80.372725),
            new(dtNow - new TimeSpan(0, 0, 27), 25.729299, -80.372524),
            new(dtNow - new TimeSpan(0, 0, 26), 25.729263, -80.371545),
            new(dtNow - new TimeSpan(0, 0, 25), 25.729331, -80.37015),
            new(dtNow - new TimeSpan(0, 0, 24), 25.729331, -80.36896),
            new(dtNow - new TimeSpan(0, 0, 23), 25.729659, -80.368442),
            new(dtNow - new TimeSpan(0, 0, 22), 25.729934, -80.367845),
            new(dtNow - new TimeSpan(0, 0, 21), 25.730469, -80.367671),
            new(dtNow - new TimeSpan(0, 0, 20), 25.731492, -80.367686),
            new(dtNow - new TimeSpan(0, 0, 19), 25.731937, -80.367708),
            new(dtNow - new TimeSpan(0, 0, 18), 25.732041, -80.367717),
            new(dtNow - new TimeSpan(0, 0, 17), 25.732475, -80.367728),
            new(dtNow - new TimeSpan(0, 0, 16), 25.733011, -80.367717),
            new(dtNow - new TimeSpan(0, 0, 15), 25.734369, -80.367683),
            new(dtNow - new TimeSpan(0, 0, 14), 25.735587, -80.367755),
            new(dtNow - new TimeSpan(0, 0, 13), 25.737248, -80.367738),
            new(dtNow - new TimeSpan(0, 0, 12), 25.737795, -80.365970),
        };

        (double busLatitude, double busLongitude, List<BusPathPoint> busPath, double ETATime, int BusHeading) = DeterminePoints(dtNow, fullpath);

        // The shift lowers the ETA by fifteen intervals. With 39 points, index 1 gives
        // 38*9.9-148.5 = 227.7 s, index 24 gives 0, and later indices give negative values.
        ETATime -= 148.5;

        return (busLatitude, busLongitude, busPath, ETATime, BusHeading);
    }

    private (
        double busLatitude,
        double busLongitude,
        List<BusPathPoint> busPath,
        double ETATime)
        NoahStopPoints(DateTime dtNow)
    {
        var fullpath = new List<BusPathPoint>()
        {
            new(dtNow, 25.67455, -80.331110),
        };

        // A fixed single-point position with a 1200 s ETA, independent of the time.
        return (25.67455, -80.33111, fullpath, 1200);
    }

    // should be off the page. not enough data to estimate ETA
    private (double busLatitude, double busLongitude, List<BusPathPoint> busPath, double ETATime)
        LucasStopPoints(DateTime dtNow)
    {
        var fullpath = new List<BusPathPoint>()
        {
        };

        // Empty path, ETA of -1 and out-of-range coordinates, matching the Canadian non-reporting
        // case.
        return (999, 9999, fullpath, -1);
    }

    public StudentETA2 GetOliviaJonesETA(DateTime time, ChipmunkUserSettings settings)
    {
        // Same unchecked double lookup as the Canadian moving student. With the default US
        // settings, this radius is 800.
        var radiusMeters = settings.RadiusDistance[OliviaStudent][OliviaBSRV];
        var radiusOn = settings.RadiusNotifications;

        var s = new StudentETA2
        {
            StudentGuid = OliviaStudent,
            StopGuid = OliviaStop,
            StopRunVGuid = OliviaBSRV,
            StudentName = "Olivia Jones",
            SchoolStopDescription = "Oakcrest Elementary School",
            SchoolStopServicedText = "",
            StopLatitude = OliviaStopLatitude,
            StopLongitude = OliviaStopLongitude,
        };
        (s.BusLatitude, s.BusLongitude, s.BusPath, s.ETATime, s.BusHeading) = OliviaStopPoints(time);
        // Set after OliviaStopPoints so it follows any tour restart made there.
        s.PlannedRunStartTime = dtStart + new TimeSpan(0, 1, 0);

        var dist = BusToStopMeters(s);
        if (dist <= radiusMeters)
        {
            var turnsDU = new TurnsDisplayUnits(
                settings.RadiusUnitMetric
                    ? TurnsDistanceUnit.Metric
                    : TurnsDistanceUnit.Imperial,
                Ralriren.Apps.Shared.Utilities.TimeUnit.Minutes,
                0
            );

            turnsDU.RoundAndFormatDistance(radiusMeters, out _, out var formatted);

            // Same once-per-approach gating as the Canadian student, but with a literal English
            // message instead of a localized format string.
            if (!OliviaPrompted & radiusOn)
                UIUtil.InfoPrompt(
                    $"Your bus is {formatted} away.",
                    "200 Maple Lane");
            OliviaPrompted = true;

            s.UnavailableReason = ETAUnavailableReason.Unknown;
            s.ETAAvailable = true;

            if (s.ETATime < 30)
            {
                s.DefinitelyServiced = true;
                s.ServicedTime = time;
            }
        }
        else
        {
            // Outside the radius with an ETA below 120 s, only the reason is set and ETAAvailable
            // is left unchanged. At 120 s or more, only the prompt flag is cleared, so the reason
            // stays at its default.
            if (s.ETATime < 120)
            {
                OliviaPrompted = false;
                s.UnavailableReason = ETAUnavailableReason.TooFarFromBusStop;
            }
            else
            {
                OliviaPrompted = false;
            }
        }

        return s;
    }

    /// <summary>
    /// Takes its position and the 1200 s ETA from NoahStopPoints, with the reason fixed to
    /// TooFarFromBusStop.
    /// </summary>
    public StudentETA2 GetNoahJonesETA(DateTime time)
    {
        var s = new StudentETA2
        {
            StudentGuid = NoahStudent,
            StopGuid = NoahStop,
            StopRunVGuid = NoahBSRV,
            StudentName = "Noah Jones",
            SchoolStopDescription = "Sunset Hills Senior High School",
            SchoolStopServicedText = "",
            StopLatitude = NoahStopLatitude,
            StopLongitude = NoahStopLongitude
        };

        (s.BusLatitude, s.BusLongitude, s.BusPath, s.ETATime) = NoahStopPoints(time);
        s.PlannedRunStartTime = dtStart + new TimeSpan(0, 1, 0);
        s.UnavailableReason = ETAUnavailableReason.TooFarFromBusStop;

        return s;
    }

    /// <summary>
    /// The empty path and ETA of -1 come from LucasStopPoints, and the reason is fixed to
    /// BusNotReporting.
    /// </summary>
    public StudentETA2 GetLucasJonesETA(DateTime time)
    {
        var s = new StudentETA2
        {
            StudentGuid = LucasStudent,
            StopGuid = LucasStop,
            StopRunVGuid = LucasBSRV,
            StudentName = "Lucas Jones",
            SchoolStopDescription = "Westland Middle School",
            SchoolStopServicedText = "",
            StopLatitude = LucasStopLatitude,
            StopLongitude = LucasStopLongitude,
        };

        (s.BusLatitude, s.BusLongitude, s.BusPath, s.ETATime) = LucasStopPoints(time);
        s.PlannedRunStartTime = dtStart + new TimeSpan(0, 1, 0);
        s.UnavailableReason = ETAUnavailableReason.BusNotReporting;

        return s;
    }

    /// <summary>
    /// Same ordering as GetCanETAs: moving, fixed-position, then non-reporting.
    /// </summary>
    public List<StudentETA2> GetUSETAs(DateTime time, ChipmunkUserSettings settings)
    {
        return new List<StudentETA2>()
        {
            GetOliviaJonesETA(time, settings),
            GetNoahJonesETA(time),
            GetLucasJonesETA(time)
        };
    }

    #endregion

    /// <summary>
    /// Returns freshly built settings on each call, so each call carries a new random
    /// SubscriberGuid.
    /// </summary>
    public ChipmunkUserSettings GetChipmunkUserSettings()
    {
        if (!bCanDemo)
            return GetUSDemoRadiusSettings();
        return GetCanDemoRadiusSettings();
    }

    /// <summary>
    /// Static, so the Canadian prompt state survives across instances and across restarts of the
    /// tour.
    /// </summary>
    private static bool bAlbertPrompted;

    /// <summary>
    /// trackerSettings may be null, or hold no data; the demo's own settings stand in then, since
    /// the student with a radius indexes them directly.
    /// </summary>
    public SubscriberETAInformation2 GetDemoETAs(DateTime time, TrackerSettings trackerSettings)
    {
        // Alerts and ETAs follow the same bCanDemo flag, so both come from one scenario. The
        // fallback settings are only built when trackerSettings or its data is null.
        return new SubscriberETAInformation2()
        {
            alerts = GetDemoAlerts(),
            studentETAs = bCanDemo
                ? GetCanETAs(time, trackerSettings?.data ?? GetChipmunkUserSettings())
                : GetUSETAs(time, trackerSettings?.data ?? GetChipmunkUserSettings())
        };
    }
}

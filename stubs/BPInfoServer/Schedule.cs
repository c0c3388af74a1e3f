// Stands in for the transportation server: bus positions and ETAs worked out from the run schedules and the time of the request.
using System.Globalization;
using System.Text.Json.Nodes;

namespace BPInfoServer;

/// <summary>Same order as the app's ETAUnavailableReason.</summary>
public enum Reason { Unknown, BusNotReporting, NotScheduledToRun, RouteFinished, TooFarFromBusStop, OneHourUntilRunStart, IncompatibleETAMethod }

/// <summary>One student's stop on one run as it stands at the time asked.</summary>
public class StopStatus
{
    public DistrictStudent Student = null!;
    public Run Run = null!;
    public RunStop Stop = null!;
    public RunStop? SchoolStop;
    public DateTime? RunStart;        // null: not scheduled today
    public DateTime PlannedStart;
    public DateTime StopTime;
    public bool Running, Finished, Passed, SchoolPassed;
    public double BusLat = 999, BusLng = 999;
    public int Heading;
    public List<object> Path = new();
    public double EtaSeconds;
    public Reason Reason;
    public bool EtaAvailable;
}

public static class Schedule
{
    const string DayLetters = "UMTWRFS";   // by DayOfWeek, Sunday first

    public static bool RunsOn(Run run, DateTime day) => run.Days.Contains(DayLetters[(int)day.DayOfWeek]);

    /// <summary>The run's start times on that day.</summary>
    public static List<DateTime> StartsOn(Run run, DateTime day)
    {
        var starts = new List<DateTime>();
        if (!RunsOn(run, day))
            return starts;
        for (var start = day.Date + run.Start; start.Date == day.Date; start = start.AddMinutes(run.RepeatEveryMinutes))
        {
            starts.Add(start);
            if (run.RepeatEveryMinutes <= 0)
                break;
        }
        return starts;
    }

    /// <summary>The trip that matters at `now`: the one on the road, else the next today, else the last today.</summary>
    public static DateTime? PickStart(Run run, DateTime now)
    {
        var starts = StartsOn(run, now);
        var duration = TimeSpan.FromMinutes(run.DurationMinutes);
        return starts.Cast<DateTime?>().FirstOrDefault(s => s <= now && now <= s + duration)
            ?? starts.Cast<DateTime?>().FirstOrDefault(s => s > now)
            ?? starts.Cast<DateTime?>().LastOrDefault();
    }

    static List<double[]> PathOf(Run run) =>
        run.Path.Count > 0 ? run.Path : run.Stops.Select(s => new[] { s.Lat, s.Lng, s.AtMinute }).ToList();

    /// <summary>Position (linear between path points), heading and the points passed, `minute` after the start.</summary>
    public static (double Lat, double Lng, int Heading, List<double[]> Passed) BusAt(Run run, double minute)
    {
        var path = PathOf(run).OrderBy(p => p[2]).ToList();
        var passed = path.Where(p => p[2] <= minute).ToList();
        var next = path.FirstOrDefault(p => p[2] > minute);
        if (passed.Count == 0)
            return (path[0][0], path[0][1], next == null ? 0 : Bearing(path[0], next), new List<double[]>());
        var last = passed[^1];
        if (next == null)
            return (last[0], last[1], passed.Count > 1 ? Bearing(passed[^2], last) : 0, passed);
        var f = (minute - last[2]) / (next[2] - last[2]);
        var here = new[] { last[0] + (next[0] - last[0]) * f, last[1] + (next[1] - last[1]) * f, minute };
        passed.Add(here);
        return (here[0], here[1], Bearing(last, next), passed);
    }

    static int Bearing(double[] from, double[] to)
    {
        double rad(double d) => d * Math.PI / 180;
        var dLng = rad(to[1] - from[1]);
        var y = Math.Sin(dLng) * Math.Cos(rad(to[0]));
        var x = Math.Cos(rad(from[0])) * Math.Sin(rad(to[0])) - Math.Sin(rad(from[0])) * Math.Cos(rad(to[0])) * Math.Cos(dLng);
        return (int)((Math.Atan2(y, x) * 180 / Math.PI + 360) % 360);
    }

    public static double DistanceMeters(double lat1, double lng1, double lat2, double lng2)
    {
        double rad(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lng2 - lng1) / 2), 2);
        return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    public static StopStatus Status(Client client, DistrictStudent student, StudentStopSeed assignment, DateTime now, JsonNode? userSettings)
    {
        var run = client.Runs.First(r => r.RunId == assignment.RunId);
        var stop = run.Stops.First(s => s.StopGuid == assignment.StopGuid);
        var st = new StopStatus
        {
            Student = student, Run = run, Stop = stop,
            SchoolStop = run.Stops.FirstOrDefault(s => s.IsSchoolStop),
            RunStart = PickStart(run, now),
        };
        if (st.RunStart == null)
        {
            // next day the run is scheduled
            var day = Enumerable.Range(1, 7).Select(i => now.Date.AddDays(i)).First(d => RunsOn(run, d) || d == now.Date.AddDays(7));
            st.PlannedStart = day + run.Start;
            st.StopTime = st.PlannedStart.AddMinutes(stop.AtMinute);
            st.Reason = Reason.NotScheduledToRun;
            return st;
        }

        var start = st.RunStart.Value;
        st.PlannedStart = start;
        st.StopTime = start.AddMinutes(stop.AtMinute);
        var minute = (now - start).TotalMinutes;
        st.Finished = minute > run.DurationMinutes;
        st.Running = minute >= 0 && !st.Finished;
        st.Passed = minute >= stop.AtMinute;
        st.SchoolPassed = st.SchoolStop != null && minute >= st.SchoolStop.AtMinute;

        if (!st.Running)
        {
            st.Reason = st.Finished ? Reason.RouteFinished : Reason.OneHourUntilRunStart;
            return st;
        }
        if (!run.Reporting)
        {
            st.Reason = Reason.BusNotReporting;
            return st;
        }

        var bus = BusAt(run, minute);
        (st.BusLat, st.BusLng, st.Heading) = (bus.Lat, bus.Lng, bus.Heading);
        st.Path = bus.Passed.Select(p => (object)new { Time = start.AddMinutes(p[2]), Latitude = p[0], Longitude = p[1] }).ToList();
        st.EtaAvailable = true;
        st.EtaSeconds = st.Passed ? 0 : (st.StopTime - now).TotalSeconds;

        // The user's radius for this stop, when the app has saved one.
        var radius = userSettings?["RadiusDistance"]?[student.StudentGuid.ToString()]?[stop.RunStopGuid(run).ToString()]?.GetValue<int>();
        st.Reason = radius != null && !st.Passed && DistanceMeters(stop.Lat, stop.Lng, st.BusLat, st.BusLng) > radius
            ? Reason.TooFarFromBusStop
            : Reason.Unknown;
        return st;
    }

    /// <summary>The stop to show for the student now: one on the road first, then the next, then the last one today.</summary>
    public static StopStatus? Current(Client client, DistrictStudent student, DateTime now, JsonNode? userSettings) =>
        student.Stops
            .Where(a => client.Runs.First(r => r.RunId == a.RunId).Stops.First(s => s.StopGuid == a.StopGuid).IsHomeStop)
            .Select(a => Status(client, student, a, now, userSettings))
            .OrderBy(s => s.Running ? 0 : s.RunStart == null ? 3 : s.Finished ? 2 : 1)
            .ThenBy(s => s.Finished ? -s.StopTime.Ticks : s.StopTime.Ticks)
            .FirstOrDefault();

    public static string Clock(DateTime t) => t.ToString("h:mm tt", CultureInfo.InvariantCulture);

    public static string ServicedText(StopStatus st, string lang)
    {
        if (st.SchoolStop == null || st.RunStart == null)
            return "";
        if (!st.SchoolPassed)
            return Client.IsFrench(lang) ? "Pas encore desservi" : "Not serviced yet";
        var at = st.RunStart.Value.AddMinutes(st.SchoolStop.AtMinute);
        return Client.IsFrench(lang) ? $"Desservi à {at:H\\:mm}" : $"Serviced at {Clock(at)}";
    }

    public static object Eta2(StopStatus st, string lang) => new
    {
        st.Student.StudentGuid,
        StudentName = st.Student.FirstName + " " + st.Student.LastName,
        StopGuid = st.Stop.StopGuid,
        StopRunVGuid = st.Stop.RunStopGuid(st.Run),
        StopDescription = st.Stop.Description,
        StopLatitude = st.Stop.Lat,
        StopLongitude = st.Stop.Lng,
        SchoolStopDescription = st.SchoolStop?.Description ?? "",
        SchoolStopServicedText = ServicedText(st, lang),
        SchoolLatitude = st.SchoolStop?.Lat ?? 0,
        SchoolLongitude = st.SchoolStop?.Lng ?? 0,
        BusLatitude = st.BusLat,
        BusLongitude = st.BusLng,
        BusHeading = st.Heading,
        BusPath = st.Path,
        AVLVehicleID = st.Run.Vehicle,
        RouteID = st.Run.RouteId,
        PlannedRunStartTime = st.PlannedStart,
        ServicedTime = st.Passed ? st.StopTime : (DateTime?)null,
        DefinitelyServiced = st.Passed,
        ETATime = st.EtaSeconds,
        ETAAvailable = st.EtaAvailable,
        UnavailableReason = (int)st.Reason,
    };

    public static object Eta(StopStatus st, string lang, bool compatible) => new
    {
        st.Student.StudentGuid,
        StudentName = st.Student.FirstName + " " + st.Student.LastName,
        PlannedStopArrival = st.StopTime,
        SecondsDifferentFromPlanned = 0.0,
        StopGuid = st.Stop.StopGuid,
        StopDescription = st.Stop.Description,
        StopLatitude = st.Stop.Lat,
        StopLongitude = st.Stop.Lng,
        SchoolStopDescription = st.SchoolStop?.Description ?? "",
        SchoolStopServicedText = ServicedText(st, lang),
        SchoolLatitude = st.SchoolStop?.Lat ?? 0,
        SchoolLongitude = st.SchoolStop?.Lng ?? 0,
        StopSkipped = false,
        StopServiced = st.Passed,
        BusLatitude = st.BusLat,
        BusLongitude = st.BusLng,
        BusHeading = st.Heading,
        BusPath = st.Path,
        ETAAvailable = compatible && st.EtaAvailable,
        UnavailableReason = (int)(compatible ? st.Reason : Reason.IncompatibleETAMethod),
    };

    /// <summary>General alerts, and school and bus alerts for the account's students.</summary>
    public static List<object> Alerts(Client client, List<DistrictStudent> students) =>
        client.Alerts.Select((a, i) => (a, i))
            .Where(x => x.a.Type == "General"
                || (x.a.Type == "School" && students.Any(s => s.SchoolId == x.a.SchoolId))
                || (x.a.Type == "Bus" && students.Any(s => s.Stops.Any(st => st.RunId == x.a.RunId))))
            .Select(x => (object)new
            {
                Id = new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(client.Slug + x.i))),
                x.a.Title,
                x.a.Message,
                Type = x.a.Type == "School" ? 1 : x.a.Type == "Bus" ? 2 : 0,
            }).ToList();

    /// <summary>The student's trips to school (pickup then school) and home (school then dropoff), with planned times.</summary>
    public static (List<object> ToSchool, List<object> FromSchool) Trips(Client client, DistrictStudent student, DateTime now)
    {
        var to = new List<(DateTime, object)>();
        var from = new List<(DateTime, object)>();
        foreach (var a in student.Stops)
        {
            var run = client.Runs.First(r => r.RunId == a.RunId);
            var start = (StartsOn(run, now).Cast<DateTime?>().FirstOrDefault() ?? now.Date + run.Start);
            var home = run.Stops.First(s => s.StopGuid == a.StopGuid);
            var list = home.Type == "Dropoff" ? from : to;
            foreach (var s in run.Stops.Where(s => s == home || s.IsSchoolStop))
            {
                var t = start.AddMinutes(s.AtMinute);
                list.Add((t, new { StopType = s.TypeValue, StopTime = Clock(t), StopText = s.Description, RouteRunText = run.Text, OperatorText = run.Operator, a.Seat }));
            }
        }
        return (to.OrderBy(x => x.Item1).Select(x => x.Item2).ToList(), from.OrderBy(x => x.Item1).Select(x => x.Item2).ToList());
    }

    /// <summary>Card scans on the last five days: boarding at the home stop and arriving at school, for trips already made.</summary>
    public static List<object> Scans(Client client, DistrictStudent student, DateTime now)
    {
        var scans = new List<object>();
        for (var day = now.Date.AddDays(-4); day <= now.Date; day = day.AddDays(1))
            foreach (var a in student.Stops)
            {
                var run = client.Runs.First(r => r.RunId == a.RunId);
                var start = StartsOn(run, day).Cast<DateTime?>().FirstOrDefault();
                if (start == null)
                    continue;
                foreach (var s in run.Stops.Where(s => s.StopGuid == a.StopGuid || s.IsSchoolStop))
                {
                    var t = start.Value.AddMinutes(s.AtMinute);
                    if (t <= now)
                        scans.Add(new { EventTime = t, Address = s.Description });
                }
            }
        return scans;
    }
}

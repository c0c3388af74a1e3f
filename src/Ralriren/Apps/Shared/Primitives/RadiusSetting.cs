using Chipmunk;
using Chipmunk.Models;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Models;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using StudentETA2 = Chipmunk.Models.StudentETA2;

namespace Ralriren.Apps.Shared.Primitives;

/// <summary>
/// The alert radius of every stop of every student, as the radius page shows and edits them. Students
/// and stops are picked by their shown names; Save writes the radii back into the tracker settings.
/// </summary>
public class RadiusSetting
{
    public List<StudentStops> studentStops = new List<StudentStops>();

    public static async Task<RadiusSetting> LoadFromSettings(TrackerSettings settings)
    {
        List<ChipmunkStudentStop> stops = settings.data?.StudentStops ?? new List<ChipmunkStudentStop>();
        // The ETAs give the students' names and their school stops.
        List<StudentETA2> etas = App.studentETAs?.OfType<StudentETA2>().ToList() ?? new List<StudentETA2>();
        var names = new Dictionary<Guid, string>();
        foreach (StudentETA2 eta in etas)
            names[eta.StudentGuid] = eta.StudentName;

        if (!settings.DemoMode)
        {
            // The stored stops are written only when the settings are created, so the account's
            // current stops and students are read from the service.
            stops = await App.BPInfoService.GetStudentStops();
            foreach (SubscriberChild child in await App.BPInfoService.GetStudents())
                names[child.StudentGuid] = $"{child.FirstName} {child.LastName}";
        }

        var ret = new RadiusSetting();
        foreach (ChipmunkStudentStop s in stops)
        {
            StudentStops student = ret.studentStops.Find(x => x.studentGuid == s.StudentGuid);
            if (student == null)
            {
                student = new StudentStops
                {
                    studentGuid = s.StudentGuid,
                    studentName = names.TryGetValue(s.StudentGuid, out var name) ? name : $"{Translations.Student} {ret.studentStops.Count + 1}"
                };
                ret.studentStops.Add(student);
            }

            StudentETA2 stopEta = etas.Find(e => e.StudentGuid == s.StudentGuid && e.StopRunVGuid == s.BusStopRunV);
            string stopName = !string.IsNullOrEmpty(s.StopText) ? s.StopText
                : !string.IsNullOrEmpty(stopEta?.StopDescription) ? stopEta.StopDescription
                : Translations.BusStop;
            // Stops are picked by name, so a student's names are kept apart (the same stop can serve
            // both the morning and the afternoon run).
            if (student.stops.Exists(x => x.stopName == stopName))
                stopName = $"{stopName} ({student.stops.Count + 1})";

            student.stops.Add(new StopWithRadius
            {
                bsrvGuid = s.BusStopRunV,
                stopName = stopName,
                stop = new Location(s.Latitude, s.Longitude),
                schoolStop = stopEta is not null && DistanceUtil.LatLongIsValid(stopEta.SchoolLatitude, stopEta.SchoolLongitude)
                    ? new Location(stopEta.SchoolLatitude, stopEta.SchoolLongitude)
                    : null,
                radiusMeters = settings.GetRadiusMeters(s.StudentGuid, s.BusStopRunV, true)
            });
        }

        return ret;
    }

    public string GetStudent(Guid studentGuid)
    {
        return studentStops.Find(s => s.studentGuid == studentGuid)?.studentName;
    }

    public string GetStopName(Guid studentGuid, Guid bsrvGuid)
    {
        return studentStops.Find(s => s.studentGuid == studentGuid)?.stops.Find(s => s.bsrvGuid == bsrvGuid)?.stopName;
    }

    public StopWithRadius GetStop(string studentName, string stopName)
    {
        return studentStops.Find(s => s.studentName == studentName)?.stops.Find(s => s.stopName == stopName);
    }

    public void SetRadius(string studentName, string stopName, double radiusMeters)
    {
        GetStop(studentName, stopName).radiusMeters = radiusMeters;
    }

    public void SetAllRadii(double radiusMeters)
    {
        foreach (StudentStops student in studentStops)
            foreach (StopWithRadius stop in student.stops)
                stop.radiusMeters = radiusMeters;
    }

    public async Task Save(TrackerSettings settings)
    {
        settings.data.RadiusDistance ??= new Dictionary<Guid, Dictionary<Guid, int>>();
        foreach (StudentStops student in studentStops)
        {
            if (!settings.data.RadiusDistance.ContainsKey(student.studentGuid))
                settings.data.RadiusDistance[student.studentGuid] = new Dictionary<Guid, int>();
            foreach (StopWithRadius stop in student.stops)
                settings.data.RadiusDistance[student.studentGuid][stop.bsrvGuid] = (int)Math.Round(stop.radiusMeters);
        }

        await settings.Write();
    }
}

/*
 * Keeps one user's tracker settings record, which is read from and written back through
 * BPInfoServiceClient, along with radius limits that can be looked up by metric or imperial unit.
 * CreateOrGet is the usual entry point. It loads the record through GetTrackerSettings, whose
 * EnsureStudentsAndStopsMatch brings the per-student, per-stop radii in line with the account's
 * current student stops, and it falls back to CreateTrackerSettings when no record is found. Login
 * and Logout set one push subscription's flag in that record and remember the last subscription in
 * a static that all instances share. Demo instances from GetFakeSettings keep their data locally
 * and skip Write, Delete and reconciliation.
 */
using Ralriren.Apps.Shared.Services.BPInfo;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Chipmunk.Models;
using System.Runtime.CompilerServices;
using Ralriren.Apps.Shared.Logging;

namespace Ralriren.Apps.Shared.Models;
public class TrackerSettings
{
    /// <summary>
    /// When true, CreateOrGet skips loading and builds a new record straight away.
    /// </summary>
    public static bool NeedsCreate = false;

    /// <summary>
    /// Minimum limits per unit. The miles value becomes meters through MilesToMeters, so 0.4 miles
    /// gives 643.736 meters.
    /// </summary>
    public static double MinimumRadiusMeters = 500f;
    public static double MinimumRadiusMiles = .4;

    private const double MilesToMeters = 1609.34;
    /// <summary>
    /// Expression-bodied, so it reads XamSettings again on every access. Only the metric branch of
    /// GetDefaultRadiusMeters uses it.
    /// </summary>
    public static double DefaultRadiusMeters => XamSettings.DefaultRadiusMeters;
    /// <summary>
    /// For imperial users, 1 mile converts to 1609.34 meters.
    /// </summary>
    public static double DefaultRadiusMiles = 1f;

    /// <summary>
    /// Maximum limits, reached only through GetMaximumRadiusMeters. The imperial maximum of 2 miles
    /// is 3218.68 meters.
    /// </summary>
    public static double MaximumRadiusMeters = 3000f;
    public static double MaximumRadiusMiles = 2f;

    /// <summary>
    /// Last subscription passed to Login or Logout. Because it is static, Logout on any instance
    /// can fall back to it when called without an id.
    /// </summary>
    private static Guid? ThisSubscription = null;

    /// <summary>
    /// Server record. It is null until loaded, and DistanceUnit and DefaultRadius read it without a
    /// null check, so they need it loaded first.
    /// </summary>
    public ChipmunkUserSettings? data;
    BPInfoServiceClient service;

    public bool DemoMode = false;
    public FakeTracker? fakeTracker;

    private static TrackerSettings FakeSettings = null;
    public bool HasData => data != null;

    public TurnsDistanceUnit DistanceUnit { get
        {
            if (!data.RadiusUnitMetric)
                return TurnsDistanceUnit.Imperial;

            return TurnsDistanceUnit.Metric;
        }
    }

    /// <summary>
    /// These helpers always return meters. The unit only chooses which limit applies, so the
    /// imperial default is 1 × 1609.34 = 1609.34.
    /// </summary>
    public static double GetDefaultRadiusMeters(TurnsDistanceUnit unit)
    {
        return unit == TurnsDistanceUnit.Metric ? DefaultRadiusMeters : DefaultRadiusMiles * MilesToMeters;
    }

    public static double GetMinimumRadiusMeters(TurnsDistanceUnit unit)
    {
        return unit == TurnsDistanceUnit.Metric ? MinimumRadiusMeters : MinimumRadiusMiles * MilesToMeters;
    }

    public static double GetMaximumRadiusMeters(TurnsDistanceUnit unit)
    {
        return unit == TurnsDistanceUnit.Metric ? MaximumRadiusMeters : MaximumRadiusMiles * MilesToMeters;
    }

    public double DefaultRadius
    {
        get
        {
            return GetDefaultRadiusMeters(DistanceUnit);
        }
    }

    public double MinimumRadius
    {
        get
        {
            return GetMinimumRadiusMeters(DistanceUnit);
        }
    }

    /// <summary>
    /// Sets this subscription's flag to true in the record and writes it, but only when the flag is
    /// not already true.
    /// </summary>
    public async Task Login(Guid? OneSignalSubscriptionID, bool DontFetch = false)
    {
        // Every failure, including a failed write, is logged and not thrown.
        try
        {
            if (OneSignalSubscriptionID == null)
                return;

            ThisSubscription = OneSignalSubscriptionID;

            bool didGet = false;

            if (data == null)
            {
                data = await Get(service);
                didGet = true;
            }


            if (data.OneSignalSubscriptions == null)
                data.OneSignalSubscriptions = new Dictionary<Guid, bool>();

            if (data.OneSignalSubscriptions.ContainsKey(OneSignalSubscriptionID.Value)
                && data.OneSignalSubscriptions[OneSignalSubscriptionID.Value])
                    return;

            // Reloads before writing unless the record was fetched just above or the caller passed
            // DontFetch, so the write starts from the server's current record.
            if (!didGet && !DontFetch)
                data = await Get(service);

            // The reload may bring back a null dictionary, so it is checked again here.
            data.OneSignalSubscriptions ??= new Dictionary<Guid, bool>();
            data.OneSignalSubscriptions[OneSignalSubscriptionID.Value] = true;
            await Write();
        }
        catch (Exception ex)
        {
            Logger.Error("TrackerSettings.Login", ex);
        }
    }

    public async Task Logout(Guid? OnesignalSubscriptionID = null, bool DontFetch = false)
    {
        try
        {
            // A non-null argument replaces the remembered subscription, and a null argument reuses
            // it. When neither exists there is nothing to clear.
            ThisSubscription = OnesignalSubscriptionID ?? ThisSubscription;

            if (ThisSubscription == null)
                return;


            bool didGet = false;

            if (data == null)
            {
                data = await Get(service);
                didGet = true;
            }


            if (data.OneSignalSubscriptions == null)
                data.OneSignalSubscriptions = new Dictionary<Guid, bool>();

            // The flag is already false, so the write is skipped.
            if (data.OneSignalSubscriptions.ContainsKey(ThisSubscription.Value)
                && data.OneSignalSubscriptions[ThisSubscription.Value] == false)
                return;

            if (!didGet && !DontFetch)
                data = await Get(service);

            data.OneSignalSubscriptions ??= new Dictionary<Guid, bool>();
            data.OneSignalSubscriptions[ThisSubscription.Value] = false;
            await Write();
        }
        catch (Exception ex)
        {
            Logger.Error("TrackerSettings.Logout", ex);
        }
    }


    /// <summary>
    /// Returns null when offline. Otherwise a null result, null data or any exception from loading
    /// counts as a missing record and leads to creating one.
    /// </summary>
    public static async Task<TrackerSettings> CreateOrGet(BPInfoServiceClient service, Guid subscriberGuid, Guid? OneSignalSubscriptionID)
    {
        if (!await Ralriren.Apps.Shared.Utilities.MAUIUtilities.HasInternet())
            return null;

        if (NeedsCreate)
            return await CreateTrackerSettings(service, subscriberGuid, OneSignalSubscriptionID);
        else
        {
            try
            {
                var got = await GetTrackerSettings(service, OneSignalSubscriptionID);

                // GetTrackerSettings never returns null itself, but data stays null when
                // reconciliation returned early or logged a failure.
                if (got == null || got.data == null)
                    return await CreateTrackerSettings(service, subscriberGuid, OneSignalSubscriptionID);

                return got;
            }catch(Exception ex)
            {
                Ralriren.Apps.Shared.Logging.Logger.Debug("tracker settings don't exist? " + ex.Message);
                return await CreateTrackerSettings(service, subscriberGuid, OneSignalSubscriptionID);
            }
        }
    }


    public static async Task<TrackerSettings> CreateTrackerSettings(BPInfoServiceClient service, Guid? subscriberGuid, Guid? OneSignalSubscriptionID)
    {
        try
        {
            // Guid.Empty counts as missing, just like null, and the service supplies the
            // subscriber's guid instead.
            if (subscriberGuid == null || subscriberGuid == Guid.Empty)
                subscriberGuid = await service.GetSubscriberGuid(false);


            ChipmunkUserSettings settings = new()
            {
                SubscriberGuid = subscriberGuid.Value,
                CreateDate = DateTime.Now,
                LastLoginDate = DateTime.Now,
                AlertNotifications = true,
                RadiusNotifications = true,
                StudentStops = await service.GetStudentStops()
            };

            var unit = Ralriren.Apps.Shared.Utilities.UnitUtil.GetDefaultUnitForRegion();
            // Metric regions start at 1500 meters. Imperial regions pass 5280 imperial units
            // through FromUnitToMeters and truncate the result to an int. Every current stop
            // starts at this radius.
            int radiusDistance = unit == TurnsDistanceUnit.Metric
                ? 1500
                : (int)TurnsDisplayUnits.FromUnitToMeters(TurnsDistanceUnit.Imperial, 5280);

            settings.RadiusUnitMetric = unit == TurnsDistanceUnit.Metric;
            settings.RadiusDistance = BuildRadiiDict(settings.StudentStops, radiusDistance);

            if (settings.OneSignalSubscriptions == null)
                settings.OneSignalSubscriptions = new Dictionary<Guid, bool>();
            if (OneSignalSubscriptionID != null)
                settings.OneSignalSubscriptions[OneSignalSubscriptionID.Value] = true;

            // Saved before wrapping, so the returned instance holds what the server was sent.
            await service.UpdateChipmunkUserSettings(settings);
            return new TrackerSettings(settings, service);
        }
        catch (Exception ex)
        {
            Ralriren.Apps.Shared.Logging.Logger.Error("CreateTrackerSettings", ex);
            // On failure this returns whatever is loaded instead. That load does not create the
            // settings again, so a failing create can't call itself back without end.
            return await GetTrackerSettings(service, OneSignalSubscriptionID, true);
        }
    }

    public static async Task<TrackerSettings> GetTrackerSettings(BPInfoServiceClient service, Guid? OneSignalSubscriptionID, bool bRecurse = false)
    {
        // Starts with null data. EnsureStudentsAndStopsMatch is what loads it.
        TrackerSettings toRet = new TrackerSettings(service);
        await toRet.EnsureStudentsAndStopsMatch(OneSignalSubscriptionID, bRecurse: bRecurse);
        return toRet;
    }

    private static async Task<ChipmunkUserSettings?> Get(BPInfoServiceClient service)
    {
        return await service.GetChipmunkUserSettings();
    }

    public async Task Write()
    {
        if (DemoMode)
            return;

        await service.UpdateChipmunkUserSettings(data);
    }

    public async Task Delete()
    {
        if (DemoMode)
            return;

        await service.DeleteChipmunkUserSettings(data);
    }

    /// <summary>
    /// Reloads the record and the account's student stops, optionally drops one student, rebuilds
    /// the radius map, marks the subscription true and writes. In demo mode or offline it returns
    /// at once and leaves data as it was.
    /// </summary>
    public async Task EnsureStudentsAndStopsMatch(Guid? OneSignalSubscriptionID, Guid? StudentGuidToRemove = null, bool ForceRefresh = false, bool bRecurse = false)
    {
        if (DemoMode)
            return;

        if (!await Ralriren.Apps.Shared.Utilities.MAUIUtilities.HasInternet())
            return;

        try
        {
            data = await service.GetChipmunkUserSettings();

            List<ChipmunkStudentStop>? accountStudents = await service.GetStudentStops();

            if (StudentGuidToRemove != null)
                accountStudents.RemoveAll(studentStop => studentStop.StudentGuid == StudentGuidToRemove);

            // If every stored radius has one shared value, new stops get that value. For example,
            // {800, 800} gives 800, while {800, 1200} or no radii at all gives DefaultRadiusMeters
            // truncated to an int.
            IEnumerable<int> distinct = data.RadiusDistance.Values.SelectMany(x => x.Values).Distinct();
            int single = distinct.Count() == 1 ? distinct.First() : (int)DefaultRadiusMeters;

            // UpdateStudents edits data.RadiusDistance in place and returns that same dictionary.
            data.RadiusDistance = UpdateStudents(data,accountStudents, single);

            data.OneSignalSubscriptions ??= new Dictionary<Guid, bool>();
            if (OneSignalSubscriptionID != null)
                data.OneSignalSubscriptions[OneSignalSubscriptionID.Value] = true;

            await Write();
        }
        catch (Exception ex)
        {
            //We need to create the account settings if it can't be found
            if (ex.Message.Contains("Get UserSettings failed. No user with guid") && ex.Message.Contains("could be found") && !bRecurse)
            {
                // Only a not-found message with this exact text triggers creation. Any other
                // failure is only logged.
                var newData = await CreateTrackerSettings(service, null, OneSignalSubscriptionID);
                data = newData.data;

                //skip this time, re-enter
                await EnsureStudentsAndStopsMatch(OneSignalSubscriptionID, StudentGuidToRemove, true, true);
            }
            else
                Logger.Error("EnsureStudentsMatch", ex);
        }
    }

    /// <summary>
    /// Gives the stored radius for one student's stop. Without FallbackOnDefault, -1 means no
    /// radius is stored.
    /// </summary>
    public int GetRadiusMeters(Guid studentGuid, Guid bsrvGuid, bool FallbackOnDefault = false)
    {
        int fallback = FallbackOnDefault ? (int)DefaultRadius : -1;

        if (data == null)
            return fallback;

        if (!data.RadiusDistance.ContainsKey(studentGuid)
                   || !data.RadiusDistance[studentGuid].ContainsKey(bsrvGuid))
            return fallback;

        return data.RadiusDistance[studentGuid][bsrvGuid];
    }

    /// <summary>
    /// Replaces each account student's stop map with the result of UpdateStops, then deletes
    /// students who no longer appear in accountStudents. Because ret is settings.RadiusDistance
    /// itself, the settings change as well.
    /// </summary>
    static Dictionary<Guid, Dictionary<Guid, int>> UpdateStudents(ChipmunkUserSettings settings, List<ChipmunkStudentStop> accountStudents, int radius)
    {
        Dictionary<Guid, Dictionary<Guid, int>> ret = settings.RadiusDistance;

        foreach (Guid student in accountStudents
                            .Select(o => o.StudentGuid)
                            .Distinct())
        {
            ret[student] = UpdateStops(student, settings, accountStudents, radius);
        }

        // Keys are collected first because removing entries while enumerating Keys throws
        // InvalidOperationException.
        List<Guid> toRemoveI = new List<Guid>();
        foreach (Guid studentGuid in ret.Keys)
        {
            if (!(accountStudents.Find(c => c.StudentGuid == studentGuid) is not null))
                toRemoveI.Add(studentGuid);
        }

        foreach (Guid elem in toRemoveI)
            ret.Remove(elem);

        return ret;
    }

    /// <summary>
    /// Works on a copy of the student's map, keeps the radii already stored, adds new stops at
    /// radius and drops stops that are gone. For example, {A:800, B:1200} with account stops A and
    /// C and radius 1000 gives {A:800, C:1000}.
    /// </summary>
    static Dictionary<Guid, int> UpdateStops(Guid studentGuid, ChipmunkUserSettings settings, List<ChipmunkStudentStop> accountStudents, int radius)
    {
        Dictionary<Guid, int> ret = settings.RadiusDistance.ContainsKey(studentGuid)
            ? new Dictionary<Guid, int>(settings.RadiusDistance[studentGuid])
            : new Dictionary<Guid, int>();

        foreach (ChipmunkStudentStop cstop in accountStudents.Where(c => c.StudentGuid == studentGuid))
        {
            // An existing value is never overwritten, so radii the user chose survive
            // reconciliation.
            if (!ret.ContainsKey(cstop.BusStopRunV))
                ret[cstop.BusStopRunV] = radius;
        }

        List<Guid> toRemoveI = new List<Guid>();
        foreach (Guid bsrvGuid in ret.Keys)
        {
            // A stop is kept only while this student still has that BusStopRunV.
            if (!(accountStudents.Find(c => c.StudentGuid == studentGuid && c.BusStopRunV == bsrvGuid) is not null))
                toRemoveI.Add(bsrvGuid);
        }

        foreach (Guid elem in toRemoveI)
            ret.Remove(elem);

        return ret;
    }

    /// <summary>
    /// Groups stops by student with every stop set to defaultMeters. A stop listed twice just
    /// writes the same value again, and an empty list gives an empty map.
    /// </summary>
    public static Dictionary<Guid, Dictionary<Guid, int>> BuildRadiiDict(List<ChipmunkStudentStop> stops, int defaultMeters)
    {
        Dictionary<Guid, Dictionary<Guid, int>> ret = new();

        foreach (ChipmunkStudentStop stop in stops)
        {
            if (!ret.ContainsKey(stop.StudentGuid))
                ret[stop.StudentGuid] = new Dictionary<Guid, int>();
            ret[stop.StudentGuid][stop.BusStopRunV] = defaultMeters;
        }

        return ret;
    }

    /// <summary>
    /// Both constructors are private, so instances come only from the factory methods and
    /// GetFakeSettings.
    /// </summary>
    private TrackerSettings(ChipmunkUserSettings _data, BPInfoServiceClient service)
    {
        data = _data;
        this.service = service;
    }

    private TrackerSettings(BPInfoServiceClient service)
    {
        this.service = service;
        data = null;
    }

    /// <summary>
    /// Built once and cached in a static. Later calls return the first instance and ignore the
    /// tracker they are given.
    /// </summary>
    public static TrackerSettings GetFakeSettings(FakeTracker tracker)
    {
        if (FakeSettings != null)
            return FakeSettings;

        // The service is null here. DemoMode makes Write, Delete and EnsureStudentsAndStopsMatch
        // return before they use it.
        FakeSettings = new TrackerSettings(null)
        {
            data = tracker.GetChipmunkUserSettings(),
            DemoMode = true,
            fakeTracker = tracker
        };

        return FakeSettings;
    }
}

/*
 * Loads student ETAs and alerts from the BPInfo service or from a demo tracker, and replaces
 * App.studentETAs and App.alerts with them. RetrieveETAs is the entry point: it skips calls made
 * within three seconds of the last one, then picks the demo, radius or route path from the
 * settings. When a service path meets the incompatible-method reason, it sets the shared
 * EncounteredIncompatible flag and stops. RetrieveETAs then migrates the ETA mode and calls the
 * other path once.
 */
using Chipmunk.Models;
using Chipmunk.Utilities;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Models;
using Ralriren.Apps.Shared.Services.BPInfo;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using static Chipmunk.Models.XamSettings;
using Alert = Chipmunk.Models.Alert;
using StudentETA = Chipmunk.Models.StudentETA;
using StudentETA2 = Chipmunk.Models.StudentETA2;

namespace Chipmunk.ETA
{
    public static class ETARetriever
    {
        /// <summary>
        /// Set by either service path on an incompatible result. RetrieveETAs clears it before each
        /// fetch and after acting on it, so it only describes the latest attempt.
        /// </summary>
        static bool EncounteredIncompatible = false;

        static FakeTracker _demoTracker = null;
        /// <summary>
        /// Created on the first read in demo mode and reused after that, so its start time is the
        /// moment of that read. Outside demo mode it returns null even when an instance already
        /// exists.
        /// </summary>
        public static FakeTracker DemoTracker
        {
            get
            {
                if (XamSettings.DemoMode == false)
                    return null;
                if (_demoTracker == null)
                {
                    _demoTracker = new FakeTracker(System.DateTime.Now,
                        isCanadaDemo: XamSettings.IsCanadaDemo);
                    return _demoTracker;
                }
                else
                    return _demoTracker;
            }
        }

        /// <summary>
        /// Retrieves the ETA data for subscribed routes and student.
        /// </summary>
        public static async Task RetrieveRouteETAs()
        {
            try
            {
                Logger.Debug("Starting RetrieveETAsOld");
                SubscriberETAInformation eta = await App.BPInfoService.GetSubscriberETAInformation(Translator.GetDefaultLanguageId());

                // Checked before anything is cleared, so an incompatible reply leaves the previous
                // ETAs and alerts in place.
                if (eta.studentETAs.Any((x) => x.UnavailableReason == ETAUnavailableReason.IncompatibleETAMethod))
                {
                    EncounteredIncompatible = true;
                    return;
                }

                App.studentETAs.Clear();
                App.alerts.Clear();
                Logger.Debug($"Saving {eta.studentETAs.Count} ETAs & {eta.alerts.Count} Alerts.");
                // Each reply is wrapped in StudentETA or Alert and collected into a fresh bag that
                // replaces the shared collection.
                ConcurrentBag<IStudentETA> ETAConcurrent = new();
                foreach (IStudentETA item in eta.studentETAs.Select(x => new StudentETA(x)))
                {
                    ETAConcurrent.Add(item);
                };
                App.studentETAs = ETAConcurrent;
                ConcurrentBag<Alert> AlertsConcurrent = new();
                foreach (Alert item in eta.alerts.Select(x => new Alert(x)))
                {
                    AlertsConcurrent.Add(item);
                }
                App.alerts = AlertsConcurrent;
            }
            catch (System.Exception ex)
            {
                // Rethrown, so the refresher rechecks the endpoint and the saved login.
                Util.LogError("RetrieveETAsOld", ex);
                throw;
            }
        }

        /// <summary>
        /// Retrieves the ETA data for subscribed routes and student.
        /// </summary>
        public static async Task RetrieveRadiusETAs()
        {
            try
            {
                // Without internet it returns quietly, keeping the data already held and leaving
                // the flag unset.
                if (await MAUIUtilities.HasInternet() == false)
                    return;
                Logger.Debug("Enter RetrieveETAsNew");
                SubscriberETAInformation2 ETAInfo = await App.BPInfoService.GetSubscriberETAInformation2(Translator.GetDefaultLanguageId());

                // A failing tracker-settings check is swallowed, so the ETA reply already fetched
                // is still stored.
                try
                {
                    await App.SafetyCheckTrackerSettings();
                }
                catch { }

                // Unlike the route path, this clears first and checks each item as it goes. If the
                // third item is incompatible, the first two stay in App.studentETAs and the alerts
                // are left as they were.
                App.studentETAs.Clear();
                foreach (var item in ETAInfo.studentETAs)
                {
                    if (item.UnavailableReason == ETAUnavailableReason.IncompatibleETAMethod)
                    {
                        EncounteredIncompatible = true;
                        return; // Don't process anything. Let the compatibility code fix everything up.
                    }
                    Logger.Debug("Saving StudentETA");
                    App.studentETAs.Add(new StudentETA2(item));
                }

                App.alerts.Clear();
                foreach (var item in ETAInfo.alerts)
                {
                    Logger.Debug("Saving Alert. Alert Id: " + item.Id);
                    App.alerts.Add(new Alert(item));
                }
            }
            catch (System.Exception ex)
            {
                // A 404 without a server payload can only be recognised by this message text. It
                // is treated as an incompatible method and is neither logged nor rethrown.
                if (ex.Message.Contains("No HTTP resource was found that matches the request URI"))
                {
                    //It's an HTTP 404 that isn't accompanied by a JSON packet from the server
                    EncounteredIncompatible = true;
                }
                else
                {
                    // Rethrown, so the refresher rechecks the endpoint and the saved login.
                    Util.LogError("RetrieveETAsNew", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves the ETA data for subscribed routes and student.
        /// </summary>
        public static void RetrieveDemoETAs()
        {
            // Fake a detailed tracker, at least for the settings part, since
            // the settings part can depend on the time of year (eg OffSchoolDays)
            if (App.trackerSettings == null)
                App.trackerSettings = TrackerSettings.GetFakeSettings(DemoTracker);

            App.alerts.Clear();
            // Demo data is rebuilt on every call. The setting picks route-style data from
            // DemoModeData or radius-style data generated by the tracker.
            if (!XamSettings.UsesNewETAs)
            {
                ConcurrentBag<IStudentETA> ETAConcurrent = new();
                foreach (IStudentETA item in DemoModeData.GetDemoStudentETAs())
                {
                    ETAConcurrent.Add(item);
                };
                App.studentETAs = ETAConcurrent;
                ConcurrentBag<Alert> AlertsConcurrent = new();
                foreach (Alert item in DemoTracker.GetDemoAlerts().Select(a => new Alert(a)))
                {
                    AlertsConcurrent.Add(item);
                }
                App.alerts = AlertsConcurrent;
            }
            else
            {
                // The tracker computes ETAs for the current time against the settings prepared
                // above. When reached through RetrieveETAs, DemoTracker is not null here.
                SubscriberETAInformation2 ETAInfo = DemoTracker.GetDemoETAs(System.DateTime.Now,
                    App.trackerSettings);
                ConcurrentBag<IStudentETA> ETAConcurrent = new();
                foreach (IStudentETA item in ETAInfo.studentETAs.Select(s => new StudentETA2(s)))
                {
                    ETAConcurrent.Add(item);
                };
                App.studentETAs = ETAConcurrent;
                ConcurrentBag<Alert> AlertsConcurrent = new();
                foreach (Alert item in ETAInfo.alerts.Select(a => new Alert(a)))
                {
                    AlertsConcurrent.Add(item);
                }
                App.alerts = AlertsConcurrent;

                Logger.Debug($"Saved {ETAInfo.studentETAs.Count} ETAs");
                Logger.Debug($"Saved {ETAInfo.alerts.Count} Alerts");
            }
        }

        /// <summary>
        /// Calls are throttled. With the last fetch at 10:00:00 and ETAs held, a call at 10:00:02
        /// returns at once, while one at 10:00:04 fetches again. With no ETAs held, it always
        /// fetches. The time is stored before fetching, so a failed fetch still counts.
        /// </summary>
        public async static Task RetrieveETAs()
        {
            EncounteredIncompatible = false;
            if (lastRetrieved.HasValue && lastRetrieved.Value > System.DateTime.Now - new System.TimeSpan(0, 0, 3) && App.studentETAs.Count > 0)
            {
                return;
            }
            lastRetrieved = System.DateTime.Now;
            if (XamSettings.DemoMode)
            {
                if (DemoTracker == null)
                    return;
                RetrieveDemoETAs();
            }
            else if (XamSettings.UsesNewETAs.Value)
            {
                await RetrieveRadiusETAs();
                if (EncounteredIncompatible)
                {
                    EncounteredIncompatible = false;
                    await ChipmunkMigrator.MigrateEtaModes(etaRetrieved: false);
                    await RetrieveRouteETAs();
                }
            }
            else
            {
                // This mirrors the branch above: the route path runs first, then the mode is
                // migrated with etaRetrieved true before the radius path is tried.
                await RetrieveRouteETAs();

                if (EncounteredIncompatible)
                {
                    EncounteredIncompatible = false;
                    await ChipmunkMigrator.MigrateEtaModes(etaRetrieved: true);
                    await RetrieveRadiusETAs();
                }
            }
        }

        /// <summary>
        /// Static and unset at start, so the first call in each process always fetches.
        /// </summary>
        static System.DateTime? lastRetrieved;
    }
}

/*
 * Boots the app and holds the static state that the rest of the app reads. The constructor builds
 * the shared HTTP clients and logging, pins the light theme, sets the language, starts OneSignal
 * push and shows a splash page. Tracker settings load lazily: a wrapped fetch is created once, and
 * the first read of trackerSettings waits for it. SafetyCheckTrackerSettings re-fetches the
 * settings when they look stale or belong to another subscriber, then logs the OneSignal
 * subscription in. Tapping a notification refreshes ETAs, sleeping stops the refresh loop, and
 * resuming sends a message to restart it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Net.Http;
using System.Net;
using Chipmunk.Models;
using Chipmunk.Views;
using Ralriren.Apps.Shared;
using Microsoft.Maui.Storage;
using OneSignalSDK.DotNet;
using OneSignalSDK.DotNet.Core.Debug;
using Ralriren.Apps.Shared.Logging;
using Chipmunk.Utilities;
using Newtonsoft.Json;
using IdentityModel.OidcClient.Results;
using Ralriren.Apps.Shared.Services.BPInfo;
using System.Threading.Tasks;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Chipmunk.ETA;
using Ralriren.Apps.Shared.Models;
using CommunityToolkit.Mvvm.Messaging;
using Ralriren.Apps.Shared.Services.Utilities;
using Ralriren.Apps.Shared.Utilities;
using Alert = Chipmunk.Models.Alert;

namespace Chipmunk
{
    public partial class App : Application
    {
        /// <summary>
        /// Backing field for trackerSettings. It is null until a fetch succeeds or the setter
        /// assigns it.
        /// </summary>
        private static TrackerSettings _trackerSettings;
        /// <summary>
        /// Stays null when InitTrackerSettingsGetter's conditions fail, so the trackerSettings
        /// getter checks it before waiting on it.
        /// </summary>
        private static TaskWrapper<TrackerSettings> trackerSettingsGetter;

        public static HttpClient HttpClient { get; private set; }
        public static HttpClient OneSignalHttpClient { get; private set; }

        public static bool CredentialCheckEnabled { get; set; } = true;

        public const string CallbackUri = "com.busplanner.parent";
        public static readonly string CallbackScheme = "com.busplanner.parent:/signin-callback";
        public static readonly string SignoutCallbackScheme = "com.busplanner.parent:/signout-callback";

        /// <summary>
        /// These properties are expression-bodied, so each access runs again and picks up the
        /// current XamSettings.ClientEndpointURL; Authentication builds a new object every time.
        /// </summary>
        public static BPInfoServiceClient API2Service => BPInfoServiceClient.GetForClientEndpointAPI(HttpClient, Constants.Get);
        public static BPInfoServiceClient BPInfoService => BPInfoServiceClient.GetForSpecificClient(HttpClient, Constants.Get, XamSettings.ClientEndpointURL);
        public static ChipmunkAuthentication Authentication => new ChipmunkAuthentication(BPInfoService, HttpClient, Constants.Get, XamSettings.ClientEndpointURL);

        public App()
        {

            var macHandler = new HttpClientHandler();
            // Decompression is only switched on when the platform handler supports it; otherwise
            // the client gets responses as sent.
            if (macHandler.SupportsAutomaticDecompression)
            {
                macHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }
            HttpClient = new HttpClient(macHandler);
            OneSignalHttpClient = new HttpClient();

            //Setup up Logging servies
            Logger.AnalyticsLoggers
                .AppendLogger(new PlatformLogger())
                .AppendLogger(new AppCenterLogger())
                .AppendLogger(new SentryLogger());

            XamSettings.UpdateAnalyticsSettings();
            InitializeComponent();
            InitTrackerSettingsGetter();

            //force app theme to override windows settings
            Application.Current.UserAppTheme = AppTheme.Light;
            //alow app to override setting in app
            RequestedThemeChanged += (s, e) =>
            {
                Current.UserAppTheme = AppTheme.Light;
            };

            // The static collections and timestamps are reset whenever an App is constructed.
            studentETAs = new ConcurrentBag<IStudentETA>();
            alerts = new ConcurrentBag<Alert>();
            nextAutoUpdate = default(DateTime);
            lastDemoETAReset = default(DateTime);

            // A translation failure is logged and startup continues with whatever language state
            // exists.
            try
            {
                Translator.SetLanguageId(Translator.GetDefaultLanguageId());
            }
            catch (Exception e)
            {
                Util.LogError("Failed to initialize translations", e);
            }

            try
            {
                string appID;
                // With no stored app ID, the universal ID is used and new ETAs are turned on.
                // InitTrackerSettingsGetter already ran above, so this flag only affects later
                // calls to it, such as from the trackerSettings getter.
                if (!XamSettings.OneSignalAppID.IsSet)
                {
                    appID = Constants.OneSignal_UniversalAppId;
                    XamSettings.UsesNewETAs.Value = true;
                }
                else
                {
                    appID = XamSettings.OneSignalAppID;
                }
                Logger.Info("Initializing OneSignal with AppID: " + appID);
                OneSignal.Debug.LogLevel = LogLevel.VERBOSE;
                OneSignal.Initialize(appID);
                OneSignal.Notifications.Clicked += Notifications_Clicked;
                // OneSignalInitialized records whether setup succeeded, so other code can tell a
                // failed init apart.
                XamSettings.OneSignalInitialized.Set(true);
            }
            catch (Exception e)
            {
                XamSettings.OneSignalInitialized.Set(false);
                Util.LogError("Failed to initialize onesignal: ", e);
            }

            try
            {
                MainPage = new SplashPage();
            }
            catch (Exception e)
            {
                Util.LogError("Failed to set main page: ", e);
            }
        }

        /// <summary>
        /// An async void handler has no caller to observe its exceptions, so everything is caught
        /// and logged here.
        /// </summary>
        private async void Notifications_Clicked(object sender, OneSignalSDK.DotNet.Core.Notifications.NotificationClickedEventArgs e)
        {
            try
            {
                Logger.Info($"Notification clicked: {e.Notification.Title} - {e.Notification.Body}");
                await ETARefresher.Refresh();
            }
            catch (Exception ex)
            {
                Util.LogError("Error in notification click", ex);
            }
        }

        public static async Task SafetyCheckTrackerSettings()
        {
            // Demo mode and offline starts skip the check entirely and leave the settings
            // unchanged.
            if (XamSettings.DemoMode)
            {
                return;
            }
            if (!await MAUIUtilities.HasInternet())
            {
                return;
            }

            Guid? OSSubscriptionID = OneSignalUtilities.GetSubscriptionID();
            Guid subscriberGuid = await XamSettings.GetSubscriberGuid(false);
            
            bool updatedSettings = false;
            // Reading trackerSettings here may block on the pending fetch. A re-fetch happens on
            // any mismatch; for example, a LastLoginDate two days before now is older than the
            // one-day window, so the settings are replaced.
            if (trackerSettings == null || 
                trackerSettings.data == null || 
                trackerSettings.data.SubscriberGuid != subscriberGuid || 
                (OSSubscriptionID != null && !trackerSettings.data.OneSignalSubscriptions.ContainsKey((Guid)OSSubscriptionID)) || 
                trackerSettings.data.LastLoginDate < DateTime.Now - new TimeSpan(1,0,0,0))
            {
                trackerSettings = await TrackerSettings.CreateOrGet(BPInfoService, subscriberGuid, OSSubscriptionID);
                updatedSettings = true;
            }

            if (OSSubscriptionID != null)
            {
                // Login runs when the dictionary has no entry for this subscription or its entry
                // is false. It is also passed whether the settings were just re-fetched.
                if (!trackerSettings.data.OneSignalSubscriptions.ContainsKey((Guid)OSSubscriptionID) || !trackerSettings.data.OneSignalSubscriptions[(Guid)OSSubscriptionID])
                {
                    await trackerSettings.Login(OSSubscriptionID, updatedSettings);
                }
            }

        }

        public static void InitTrackerSettingsGetter()
        {
            TaskWrapper<bool> hasInternetTask = new TaskWrapper<bool>(MAUIUtilities.HasInternet);
            // Because && short-circuits, the wait on the internet check only happens when new ETAs
            // are in use and this is not the first startup; demo mode is tested last.
            if (XamSettings.UsesNewETAs && !XamSettings.FirstTimeStartup && hasInternetTask.WaitForResult() && !XamSettings.DemoMode)
            {
                trackerSettingsGetter = new TaskWrapper<TrackerSettings>(TrackerSettingsTask);
            }
        }


        private static async Task<TrackerSettings> TrackerSettingsTask()
        {
            try
            {
                return await TrackerSettings.GetTrackerSettings(BPInfoService, OneSignalUtilities.GetSubscriptionID());
            }
            catch (Exception e)
            {
                // A failed fetch is logged and yields null rather than throwing, so readers of
                // trackerSettings must handle null.
                Util.LogError("TrackerSettingsTask", e);
                return null;
            }
        }


        public static TrackerSettings trackerSettings
        {
            get
            {
                if (_trackerSettings == null || _trackerSettings.data == null)
                {
                    // Demo settings are built afresh on each read and never stored in
                    // _trackerSettings, so leaving demo mode falls through to the real fetch.
                    if (XamSettings.DemoMode)
                    {
                        return TrackerSettings.GetFakeSettings(ETARetriever.DemoTracker);
                    }
                    // A getter dropped after a failed fetch, or never created, is rebuilt here,
                    // provided InitTrackerSettingsGetter's conditions now hold.
                    if (trackerSettingsGetter == null)
                    {
                        InitTrackerSettingsGetter();
                    }
                    if (trackerSettingsGetter != null)
                    {
                        _trackerSettings = trackerSettingsGetter.WaitForResult();
                        // A failed fetch drops its getter, so a later read tries again.
                        if (_trackerSettings == null)
                            trackerSettingsGetter = null;
                    }
                }
                return _trackerSettings;
            }
            set
            {
                _trackerSettings = value;
            }
        }

        public static DateTime nextAutoUpdate { get; set; }

        public static DateTime lastDemoETAReset { get; set; }
        public static List<IStudentETA> GetSortedETAs()
        {
            // Sorts first by ETAUnavailableReason, then puts entries with an ETA before those
            // without (false sorts before true), then by earliest ETATime, then by name. For
            // example, two available ETAs at 8:05 and 7:50 come out 7:50 first. The result is a
            // snapshot list.
            return studentETAs.OrderBy(x => x.ETAUnavailableReason).ThenBy(x => !x.HasETA).ThenBy(x => x.ETATime).ThenBy(x => x.StudentName).ToList();
        }
        /// <summary>
        /// A ConcurrentBag has no order, so callers needing a stable order use GetSortedETAs.
        /// </summary>
        public static ConcurrentBag<IStudentETA> studentETAs { get; set; }
        public static ConcurrentBag<Alert> alerts { get; set; }

        public static object parentWindow { get; set; }

        void IdsAvailable(string userID, string pushToken)
        {

        }

        protected override async void OnStart()
        {
            AppCenterReporting.Init("android=<appcenter-android-secret>;" +
               "ios=<appcenter-ios-secret>;");

        }

        protected override void OnSleep()
        {
            // Stopping the loop on sleep avoids background refreshes; OnResume restarts it through
            // a message rather than a direct call.
            ETARefresher.KillLoop();
            base.OnSleep();
        }

        /// <summary>
        /// Don’t do any initialization work in the OnResume method, however, do checks to see if the app should perform work, or if it should return the app’s user interface to its previous state if it had been suspended. 
        /// </summary>
        protected override void OnResume()
        {
            // Only recipients registered with the default messenger for ResumeETALoop react to
            // this.
            WeakReferenceMessenger.Default.Send(new ResumeETALoop());
            base.OnResume();
        }


    }
}

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;

namespace Ralriren.Apps.Shared.Logging
{
    /// <summary>
    /// DO NOT DO ERROR HANDLING IN THIS CLASS (turns all methods into invokables)
    /// 
    /// This class sets up AppCenter and provides a basic access.
    /// 
    /// Do NOT change these to make them instantiable like RadiologyAPI unless you want to boot and initialize the module first.
    /// 
    /// </summary>
    [Obsolete]
    public static class AppCenterReporting
    {
        /// <summary>
        /// Stays empty until Init runs, and while it is empty every reporting method below returns
        /// without doing anything.
        /// </summary>
        public static string AppCenterID = "";

        //local check so we don't crash and Analytics from non-disclosers
        public static bool IsEnabled => !string.IsNullOrEmpty(AppCenterID);
        /// <summary>
        /// Boots AppCenter
        /// (Note that we only want to boot this if analytics are enabled. In the MobileApp services, we conditionally boot this. Don't boot if Analytics are disabled or disclosures aren't acknowledged)
        /// </summary>
        /// <param name="appId"></param>
        public static void Init(string appId)
        {
            AppCenterID = appId;
            // The ID is stored before the start call, so IsEnabled is already true even if the
            // start call fails.
            AppCenter.Start(AppCenterID, typeof(Analytics), typeof(Crashes));
        }




        public static void AddDefaultContext(Dictionary<string, string> context)
        {
            // Existing keys are overwritten. Values such as "caught" or "error_msg" that are
            // written after this call therefore win over caller-supplied entries.
            context["HasInternet"] = (Connectivity.NetworkAccess == NetworkAccess.Internet).ToString();
            context["DeviceName"] = DeviceInfo.Current.Name;
            context["DeviceType"] = DeviceInfo.Current.DeviceType.ToString();
            context["DeviceModel"] = DeviceInfo.Current.Model;
            context["DeviceIdiom"] = DeviceInfo.Current.Idiom.ToString();
            context["DevicePlatform"] = DeviceInfo.Current.Platform.ToString();
            context["DeviceVersionString"] = DeviceInfo.Current.VersionString;
            // Falls back to "Error" when there is no current application or main page, so the
            // title is never null.
            context["Chipmunk_CurrentPageTitle"] = Microsoft.Maui.Controls.Application.Current?.MainPage?.Title ?? "Error";

            context["NetworkAccess"] = Connectivity.NetworkAccess.ToString();
            // Profiles are joined with ", ", for example "WiFi, Cellular"; no profiles gives an
            // empty string.
            context["ConnectionProfiles"] = string.Join(", ", Connectivity.ConnectionProfiles.ToList().Select(x => x.ToString()));
        }

        /// <summary>
        /// Reports a caught exception, marked as caught and enriched with the default context
        /// </summary>
        /// <param name="e"></param>
        public static void ReportCaughtException(Exception e)
        {
            if (!IsEnabled) { return; }
            var context = new Dictionary<string, string>()
            {
                { "caught", "true" }
            };
            AddDefaultContext(context);
            Crashes.TrackError(e, context);
        }

        /// <summary>
        /// The common log function takes in a catch exception, a message with This should be the error message, and the dictionary goes into the options with Context
        /// </summary>
        /// <param name="e"></param>
        /// <param name="errorMsg"></param>
        /// <param name="context"></param>
        public static void ReportCaughtException(Exception e, string errorMsg, Dictionary<string, string> context = null)
        {
            if (!IsEnabled) { return; }

            // A missing context gets a fresh dictionary. A supplied one is changed in place and
            // keeps the added keys after the call returns.
            if(context == null)
            {
                context = new Dictionary<string, string>();
            }
            AddDefaultContext(context);
            // These keys are set after the default context so they cannot be replaced by it.
            context["caught"] = "true";
            context["error_msg"] = errorMsg;
            Crashes.TrackError(e, context);
        }




        /// <summary>
        /// Log an event
        /// (This will used an Analytic Log, which is associated with user INPUT.)
        /// </summary>
        /// <param name="message"></param>
        public static void AnalyticsEvent(string message)
        {
            if (!IsEnabled) { return; }
            Analytics.TrackEvent(message);
        }
        /// <summary>
        /// Pass in a list of key value pairs and the tracking does the formatting.
        /// </summary>
        /// <param name="dict"></param>
        public static void AnalyticsEvent(Dictionary<string, string> dict)
        {
            if (!IsEnabled) { return; }
            // Every dictionary event goes out under the fixed name "log", so only the dictionary
            // contents tell these events apart.
            Analytics.TrackEvent("log", dict);
        }
        /// <summary>
        /// This is an analytic log. This means that the call is automatically associated with a user-input variable. 
        /// DO NOT use this For reporting errors.
        /// </summary>
        /// <param name="warningMessage"></param>
        public static void LogWarning(string warningMessage)
        {
            if (!IsEnabled) { return; }
            // Warnings go to analytics events rather than crash reports, and the level is repeated
            // in both the event name and the properties.
            Analytics.TrackEvent("warn", new Dictionary<string, string>
            {
                {"logLevel", "warn" },
                {"message", warningMessage }
            });
        }
        /// <summary>
        /// Log a debug message
        /// </summary>
        /// <param name="message"></param>
        public static void LogDebug(string message)
        {
            if (!IsEnabled) { return; }
            Analytics.TrackEvent("debug", new Dictionary<string, string>
            {
                {"logLevel", "debug" },
                {"message", message }
            });
        }

        /// <summary>
        /// Log message with an arbitrary category
        /// </summary>
        /// <param name="category"></param>
        /// <param name="message"></param>
        public static void Log(string category, string message)
        {
            if (!IsEnabled) { return; }
            Analytics.TrackEvent(category, new Dictionary<string, string>
            {
                {"message", message }
            });
        }

        /// <summary>
        /// Log contents with an arbitrary category
        /// </summary>
        /// <param name="category"></param>
        /// <param name="dict"></param>
        public static void Log(string category, Dictionary<string, string> dict)
        {
            if (!IsEnabled) { return; }
            Analytics.TrackEvent(category, dict);
        }

    }
}

/*
 * Holds the app's settings as static SettingWrapper properties, each built from a string key and a
 * default value, plus helpers that read or fill them. Some helpers fetch a missing value through
 * App.BPInfoService and cache it in the matching wrapper. When that fetch fails, they store an
 * empty value so the next call tries again. A group of read-only properties exposes fields of the
 * ChipmunkSettings object, which LoadChipmunkSettingsFromAPI replaces. Reflection over the
 * wrappers' static fields builds the dictionaries used for debug text and for the logger's Sentry
 * context in UpdateAnalyticsSettings.
 */
using System.Reflection;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Newtonsoft.Json;

namespace Chipmunk.Models;

public static class XamSettings
{
    private const string HomePageKey = "homepage_key";
    private static readonly HomePage HomePageDefault = HomePage.EtaPage;

    private const string AutoRefreshKey = "autorefresh_key";
    private static readonly bool AutoRefreshDefault = true;

    private const string FirstSetupKey = "firstsetup_key";
    private static readonly bool FirstSetupDefault = true;

    private const string ClientCodeKey = "clientcode_key";
    private static readonly string ClientCodeDefault = "";

    private const string QuickCodeKey = "quickcode_key";
    private static readonly string QuickCodeDefault = "";

    private const string ClientEndpointURLKey = "clientendpointurl_key";
    private static readonly string ClientEndpointURLDefault = "";

    private const string ClientEndpointVersionKey = "clientendpointversion_key";
    private static readonly int ClientEndpointVersionDefault = 0;

    private const string DemoModeKey = "demomode_key";
    private static readonly bool DemoModeDefault = false;

    private const string SubscriberGuidKey = "subscriberguid_key";
    /// <summary>
    /// new Guid() equals Guid.Empty, which GetSubscriberGuid treats as "not fetched yet", so the
    /// default itself triggers a fetch.
    /// </summary>
    private static readonly Guid SubscriberGuidDefault = new Guid();

    private const string ETANotificationTimeKey = "etanotificationtime_key";
    private static readonly int ETANotificationTimeDefault = 10;

    private const string OneSignalInitializedKey = "onesignalinitialized_key";
    private static readonly bool OneSignalInitializedDefault = false;

    private const string OneSignalAppIDKey = "onesignalappid_key";
    private static readonly string OneSignalAppIDDefault = "";

    private const string AlertNotificationsKey = "alertnotifications_key";
    private static readonly bool AlertNotificationsDefault = true;

    private const string SchoolStopNotificationsKey = "schoolstopnotifications_key";
    private static readonly int SchoolStopNotificationsDefault = 3;

    private const string SignedInKey = "signedin_key";
    private static readonly bool SignedInDefault = false;

    private const string UsesNewETAsKey = "usesnewetas_key";
    private static readonly bool UsesNewETAsDefault = false;

    /// <summary>
    /// District has no default field; its default of "" is given inline where the wrapper is built,
    /// and GetDistrict treats that empty string as missing.
    /// </summary>
    private const string DistrictKey = "district_key";

    private const string AppRatingModalEnabledKey = "appratingmodalenabled_key";
    private static readonly bool AppRatingModalEnabledDefault = true;

    private const string AppRatingCountdownKey = "showappratingcountdown_key";
    private static readonly int AppRatingCountdownDefault = Constants.AppRatingCountdownDefaultValue;

    private const string AppRatingIterationCounterKey = "showappratingiterationcounter_key";
    private static readonly int AppRatingIterationCounterDefault = Constants.AppRatingIterationCounterDefaultValue;

    public static SettingWrapper<HomePage> StartupHomePage { get; set; } = new(HomePageKey, HomePageDefault);

    public static SettingWrapper<bool> AutoRefreshEnabled { get; set; } = new(AutoRefreshKey, AutoRefreshDefault);

    public static SettingWrapper<bool> FirstTimeStartup { get; set; } = new(FirstSetupKey, FirstSetupDefault);

    public static SettingWrapper<string?> ClientCode { get; set; } = new(ClientCodeKey, ClientCodeDefault);

    public static SettingWrapper<string?> QuickCode { get; set; } = new(QuickCodeKey, QuickCodeDefault);

    public static SettingWrapper<string?> ClientEndpointURL { get; set; } = new(ClientEndpointURLKey, ClientEndpointURLDefault);

    public static SettingWrapper<int> ClientEndpointVersion { get; set; } = new(ClientEndpointVersionKey, ClientEndpointVersionDefault);

    public static SettingWrapper<bool> DemoMode { get; set; } = new(DemoModeKey, DemoModeDefault);

    public static SettingWrapper<Guid> SubscriberGuid { get; set; } = new(SubscriberGuidKey, SubscriberGuidDefault);

    public static SettingWrapper<int> ETANotificationTime { get; set; } = new(ETANotificationTimeKey, ETANotificationTimeDefault);

    public static SettingWrapper<string> OneSignalAppID { get; set; } = new(OneSignalAppIDKey, OneSignalAppIDDefault);

    public static SettingWrapper<bool> OneSignalInitialized { get; set; } = new(OneSignalInitializedKey, OneSignalInitializedDefault);

    public static SettingWrapper<bool> AlertNotifications { get; set; } = new(AlertNotificationsKey, AlertNotificationsDefault);

    public static SettingWrapper<int> SchoolStopNotifications { get; set; } = new(SchoolStopNotificationsKey, SchoolStopNotificationsDefault);

    public static SettingWrapper<bool> SignedIn { get; set; } = new(SignedInKey, SignedInDefault);

    public static SettingWrapper<bool> UsesNewETAs { get; set; } = new(UsesNewETAsKey, UsesNewETAsDefault);

    public static SettingWrapper<string> District { get; set; } = new(DistrictKey, "");

    public static SettingWrapper<bool> AppRatingModalEnabled { get; set; } = new(AppRatingModalEnabledKey, AppRatingModalEnabledDefault);

    public static SettingWrapper<int> AppRatingCountdown { get; set; } = new(AppRatingCountdownKey, AppRatingCountdownDefault);

    public static SettingWrapper<int> AppRatingIterationCounter { get; set; } = new(AppRatingIterationCounterKey, AppRatingIterationCounterDefault);

    /// <summary>
    /// The key is written inline, and the default is a freshly constructed ChipmunkSettings whose
    /// field values then back the derived flags further down.
    /// </summary>
    public static SettingWrapper<ChipmunkSettings> ChipmunkSettings { get; set; } = new("chipmunksettings_key", new());

    /// <summary>
    /// Produces a flat JSON object of string values, so null or empty settings appear as the text
    /// "null" rather than JSON null.
    /// </summary>
    public static string ToDebugString()
    {
        return JsonConvert.SerializeObject(ToDebugDictionary());
    }

    public static Dictionary<string, object> ToDictionary()
    {
        // Reads the hidden static fields behind the wrapper properties; only fields whose type
        // name contains "SettingWrapper" pass, so the key constants and default fields drop out.
        // The text between "<" and ">" in the field name becomes the key; for example, a field for
        // DemoMode gives "XamSetting_DemoMode". GetValue ignores its argument for static fields.
        return typeof(XamSettings).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(x => x.FieldType.Name.Contains("SettingWrapper")).ToDictionary(x => "XamSetting_" + x.Name.Substring(1, x.Name.IndexOf(">") - 1), x => SettingWrapper<object>.SimplifySettingWrapper(x.GetValue(x)));
    }

    public static Dictionary<string, string> ToDebugDictionary()
    {
        // Same field scan and key naming as ToDictionary, but it keeps the wrapper objects
        // themselves and turns them into text through their ToString below.
        Dictionary<string, object> dict = typeof(XamSettings).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(x => x.FieldType.Name.Contains("SettingWrapper")).ToDictionary(x => "XamSetting_" + x.Name.Substring(1, x.Name.IndexOf(">") - 1), x => x.GetValue(x));
        Dictionary<string, string> result = new();
        foreach(KeyValuePair<string, object> pair in dict)
        {
            string? value = "";
            // Both a null wrapper and one whose text is empty map to "null", so every entry in the
            // result has a non-empty value.
            if(pair.Value == null)
                value = "null";
            else
                value = pair.Value.ToString();
            if(value == "")
                value = "null";
            result.Add(pair.Key, value);
        }
        return result;
    }

    /// <summary>
    /// Each of these properties reads ChipmunkSettings.Value on every access, so they follow the
    /// latest object stored by LoadChipmunkSettingsFromAPI with no caching here.
    /// </summary>
    public static bool AllowMessageTransportation => ChipmunkSettings.Value.ParentMessagesEnabled;

    public static bool ShowStudentSeat => ChipmunkSettings.Value.ShowStudentSeat;

    public static bool ShowStudentScans => ChipmunkSettings.Value.ShowStudentScans;

    public static bool LoginUseBPProContacts => ChipmunkSettings.Value.UseBPProContacts;

    public static bool AllowAddStudent => ChipmunkSettings.Value.AllowAddStudent;

    public static bool ShowBus => ChipmunkSettings.Value.ShowBusLocation;

    public static int DefaultRadiusMeters => ChipmunkSettings.Value.DefaultRadius;

    /// <summary>
    /// The stored rate is in whole seconds; for example, a RefreshRate of 30 gives a TimeSpan of
    /// 00:00:30.
    /// </summary>
    public static TimeSpan RefreshRate => TimeSpan.FromSeconds(ChipmunkSettings.Value.RefreshRate);

    public static async Task<Dictionary<string, object>> AuthenticationSettings()
    {
        try
        {
            UserCredential? credential = await CredentialStore.RetreiveAsync(Constants.Get.ServiceName!);
            // Reports only whether credentials exist and are valid, the username, and the password
            // length, which is -1 when there are no credentials or no password.
            return new Dictionary<string, object>
            {
                { "Authentication_savedCredsNull", credential == null },
                { "Authentication_savedCredsValid", credential != null && credential.IsValid() },
                { "Authentication_savedCredsUsername", credential?.Username ?? "null" },
                { "Authentication_savedCredsPasswordLength", credential?.Password?.Length ?? -1 },
            };
        }
        catch(Exception ex)
        {
            Logger.Error("error getting authentication settings", ex);
            // On any failure the caller gets an empty dictionary, so merging it adds no
            // authentication entries.
            return new();
        }

    }

    public static async Task UpdateAnalyticsSettings()
    {
        try
        {
            Dictionary<string, object> UserSettings = new();

            // This inner try keeps a failure reading tracker data from skipping the rest;
            // UserSettings stays empty and the update goes on. A null tracker or null data also
            // yields an empty dictionary.
            try
            {
                UserSettings = App.trackerSettings?.data?.ToDictionary() ?? new();
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }

            // GetDistrict may call the service when no district is cached yet, so this step can do
            // network work.
            Dictionary<string, object> savedLoginSettings = await AuthenticationSettings();
            Dictionary<string, string?> defaults = new()
            {
                { "Client", ClientEndpointURL },
                { "District", await GetDistrict() },
                { "ClientVersion", ClientEndpointVersion.ToString() },
                { "DemoMode", DemoMode.ToString() },
            };

            // The wrapper dictionary, the tracker data and the authentication flags are merged
            // into one dictionary, and the client and district values go in as a separate second
            // argument.
            Logger.UpdateSentrySettings(Ralriren.Apps.Shared.Utilities.Utilities.MergeDicts(Ralriren.Apps.Shared.Utilities.Utilities.MergeDicts(ToDictionary(), UserSettings), savedLoginSettings), defaults);
        }
        catch(Exception ex)
        {
            Logger.Error("error updating sentry context", ex);
        }
    }

    public static async Task<string?> GetDistrict()
    {
        // A district counts as missing when it was never set or is empty, so the "" stored after a
        // failed fetch makes the next call fetch again.
        if(!District.HasValue || string.IsNullOrEmpty(District.Value))
        {
            try
            {
                District.Value = await App.BPInfoService!.GetDistrictId();
            }
            catch(Exception) { District.Value = ""; }
        }

        return District.Value;
    }

    public static async Task<Guid> GetSubscriberGuid(bool ForceRefresh = false)
    {
        // ForceRefresh skips the cached value; otherwise a fetch happens only when nothing is
        // stored or the stored value is Guid.Empty.
        if(!SubscriberGuid.HasValue || SubscriberGuid.Value == Guid.Empty || ForceRefresh)
        {
            try
            {
                SubscriberGuid.Value = await App.BPInfoService!.GetSubscriberGuid(true);
            }
            catch(Exception) { SubscriberGuid.Value = Guid.Empty; }
        }

        return SubscriberGuid.Value;
    }

    /// <summary>
    /// Demo mode counts as Canadian unless the quick code starts or ends with "us", case-insensitively;
    /// "usdemo" and "radiusdemous" give false. QuickCode must not be null when DemoMode is on.
    /// </summary>
    public static bool IsCanadaDemo =>
        (bool)DemoMode && !(QuickCode.Value!.ToLower().StartsWith("us") || QuickCode.Value!.ToLower().EndsWith("us"));

    /// <summary>
    /// The URL default is "", so this stays false until a non-empty endpoint URL has been stored.
    /// </summary>
    public static bool HasClientInfo =>
        ClientEndpointURL.HasValue && !string.IsNullOrEmpty(ClientEndpointURL);

    public static async Task LoadChipmunkSettingsFromAPI()
    {
        // With no connection the method returns at once and leaves the previous ChipmunkSettings
        // in place.
        if(!await Utilities.Util.HasInternet())
            return;

        try
        {
            ChipmunkSettings.Set(await App.BPInfoService!.GetChipmunkSettings());
        }
        catch(Exception ex)
        {
            Utilities.Util.LogError("LoadChipmunkSettingsFromAPI() failed: ", ex);
            // On a failed fetch the settings reset to a new ChipmunkSettings, so the derived flags
            // fall back to that object's defaults rather than keeping older server values.
            ChipmunkSettings.Set(new ChipmunkSettings());
        }
        return;
    }

    public static async Task<string> GetEmail()
    {
        try
        {
            UserCredential? savedCredentials = await CredentialStore.RetreiveAsync(Constants.Get.ServiceName!);
            // Returns "" when nothing is saved, and also on any error below, so callers never
            // receive null.
            return savedCredentials?.Username ?? "";
        }
        catch(Exception ex)
        {
            Logger.Error("XamSettings GetEmail", ex);
            return "";
        }
    }

    /// <summary>
    /// Under IsCanadaDemo, "demo" and "radiusdemo" count as Canadian, while the other two start or
    /// end with "us". Each access builds a new list.
    /// </summary>
    public static List<string> DemoQuickCodes =>
        [
            "demo",
            "usdemo",
            "radiusdemo",
            "radiusdemous"
        ];
}

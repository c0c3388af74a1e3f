/*
 * Backs the settings page: the view reads its bound properties and fires its commands, and the
 * handlers write each choice to one of two stores. When XamSettings.UsesNewETAs is set, the
 * tracker settings in App.trackerSettings.data are used and persisted with Write(). Otherwise the
 * XamSettings values are used, mirrored to OneSignal tags when OneSignal is initialized. The
 * constructor sets the first values from local settings. OnAppearing pauses the ETA refresher,
 * checks for internet, then fills in the email and re-reads the controls from the active store.
 * Before turning any notification on, handlers ask NotificationsEnabled for push permission and
 * switch the control back off when it is denied.
 */
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using OneSignalSDK.DotNet;
using System.Collections.ObjectModel;
using System.Windows.Input;
using static Chipmunk.Models.XamSettings;

namespace Chipmunk.ViewModels
{
    public class SettingsPageViewModel : Ralriren.Apps.Shared.ViewModels.PageViewModel
    {
        /************************************************************/
        /* The view calls these properties to set initial state. */
        /************************************************************/
        public Microsoft.Maui.Controls.INavigation Navigation { get; set; }

        public ObservableCollection<string> HomePageList { get; set; }

        public bool ETAAutoRefresh
        {
            get { return Get(); }
            set { Set(value); }
        }

        public string HomePage
        {
            get { return Get(); }
            set { Set(value); }
        }

        public bool AlertNotifications
        {
            get { return Get(); }
            set { Set(value); }
        }

        public ObservableCollection<string> ETANotificationList { get; set; }

        public string ETANotificationSelected
        {
            get { return Get(); }
            set { Set(value); }
        }

        public bool ArriveSchoolNotifications
        {
            get { return Get(); }
            set { Set(value); }
        }

        public bool DepartSchoolNotifications
        {
            get { return Get(); }
            set { Set(value); }
        }

        public ObservableCollection<string> DistanceUnitList { get; set; }

        public string DistanceUnit
        {
            get { return Get(); }
            set { Set(value); }
        }

        public bool RadiusNotifications
        {
            get { return Get(); }
            set { Set(value); }
        }

        public bool Debug
        {
            get { return Get(); }
            set { Set(value); }
        }

        public bool NewMode
        {
            get { return Get(); }
            // OldMode has no setter and is computed from NewMode, so the setter passes its name to
            // Set along with NewMode's.
            set { Set(value, nameof(NewMode), "OldMode"); }
        }

        public bool OldMode
        {
            // Always the opposite of NewMode, so the view can bind to either branch without a
            // converter.
            get { return !NewMode; }
        }

        public string EmailString
        {
            get { return Get(); }
            set { Set(value); }
        }

        public string AppVersionString { get; set; }

        public string AppVersionBuildString { get; set; }

        public string SubscriberGuidString { get; set; }

        public string OneSignalAppIdString { get; set; }

        public string OneSignalSubscriptionIdString { get; set; }

        public string EndpointString { get; set; }

        public string Flags { get; set; }

        /****************************************/
        /* View calls these to respond to events*/
        /****************************************/

        public ICommand SelectedHomePageChanged { get { return new Microsoft.Maui.Controls.Command(HomePageChangedCommand); } }

        public ICommand AutoRefreshChanged { get { return new Microsoft.Maui.Controls.Command(AutoRefreshChangedCommand); } }

        public ICommand DistanceUnitChanged { get { return new Microsoft.Maui.Controls.Command(DistanceUnitChangedCommand); } }

        public ICommand AlertNotificationsChanged { get { return new Microsoft.Maui.Controls.Command(AlertNotificationsChangedCommand); } }

        public ICommand RadiusNotificationsChanged { get { return new Microsoft.Maui.Controls.Command(RadiusNotificationsChangedCommand); } }

        public ICommand VersionNumberClicked { get { return new Microsoft.Maui.Controls.Command(VersionNumberClickedCommand); } }

        public ICommand SelectedETANotificationChanged { get { return new Microsoft.Maui.Controls.Command(SelectedETANotificationChangedCommand); } }

        public ICommand SchoolStopNotificationsChanged { get { return new Microsoft.Maui.Controls.Command(SchoolStopNotificationsChangedCommand); } }

        public ICommand Help { get { return new Microsoft.Maui.Controls.Command(HelpCommand); } }

        public ICommand SendFeedback { get { return new Microsoft.Maui.Controls.Command(SendFeedbackCommand); } }

        public ICommand DeleteAccount { get { return new Microsoft.Maui.Controls.Command(DeleteAccountCommand); } }

        public ICommand ViewTermsOfService { get { return new Microsoft.Maui.Controls.Command(ViewTermsOfServiceCommand); } }

        public ICommand EditRadius { get { return new Microsoft.Maui.Controls.Command(EditRadiusCommand); } }

        public ICommand TestLogging { get { return new Microsoft.Maui.Controls.Command(TestLoggingCommand); } }

        public bool EditRadiusVisible
        {
            get { return Get(); }
            set { Set(value); }
        }

        /**************************/
        /* Control event handling */
        /**************************/

        // Constructor is called when the view is initilized
        public SettingsPageViewModel()
        {
            Debug = false;
            var settings = App.trackerSettings.data;
            // Radius editing appears only with the new ETA system and when there is at least one
            // student stop or student ETA; with none, there is no radius to edit.
            EditRadiusVisible = ((settings.StudentStops.Count > 0 || App.studentETAs.Count > 0)) && XamSettings.UsesNewETAs.Value;
            NewMode = XamSettings.UsesNewETAs.Value;

            // Debug text is built before the controls, and its failure is logged and not rethrown,
            // so a bad setting cannot keep the page from opening.
            try
            {
                PopulateDebugInfo();
            }
            catch (Exception e)
            {
                Util.LogError(e);
            }

            ETAAutoRefresh = (bool)AutoRefreshEnabled;
            HomePageList = new ObservableCollection<string>(GetHomePageList());
            ETANotificationList = new ObservableCollection<string>()
            {
                Translations.ETANotificationNone,
                Translations.ETANotification5,
                Translations.ETANotification10,
                Translations.ETANotification15
            };

            HomePage = HomePageType.HomePageToString((HomePage)XamSettings.StartupHomePage);


            // Maps the stored minutes to a picker label. Any value outside 0, 5, 10 and 15 (say 7)
            // shows the 10-minute label, and the stored value stays unchanged.
            switch ((int)ETANotificationTime)
            {
                case 0:
                    ETANotificationSelected = Translations.ETANotificationNone;
                    break;

                case 5:
                    ETANotificationSelected = Translations.ETANotification5;
                    break;

                case 10:
                    ETANotificationSelected = Translations.ETANotification10;
                    break;

                case 15:
                    ETANotificationSelected = Translations.ETANotification15;
                    break;

                default:
                    ETANotificationSelected = Translations.ETANotification10;
                    break;
            }

            try
            {
                // Only one of the two blocks runs: the new system reads the tracker settings, the
                // old one reads XamSettings. Errors are logged so the rest of the page still
                // loads.
                if (XamSettings.UsesNewETAs.Value)
                {
                    DistanceUnitList = UnitUtil.UnitDropdownOptions();
                    DistanceUnit = UnitUtil.ToTranslation(App.trackerSettings.DistanceUnit);
                    AlertNotifications = App.trackerSettings.data.AlertNotifications;
                    RadiusNotifications = App.trackerSettings.data.RadiusNotifications;
                }
                else
                {
                    // Without OneSignal no notification can be delivered, so every switch shows
                    // off and the picker shows None, replacing the label chosen above.
                    if (!(bool)OneSignalInitialized)
                    {
                        ETANotificationSelected = Translations.ETANotificationNone;
                        AlertNotifications = false;
                        ArriveSchoolNotifications = false;
                        DepartSchoolNotifications = false;
                    }
                    else
                    {
                        AlertNotifications = (bool)XamSettings.AlertNotifications;
                        // SchoolStopNotifications holds 1 for arrive, 2 for depart, 3 for both; a
                        // stored 3 turns on both switches.
                        ArriveSchoolNotifications = (int)XamSettings.SchoolStopNotifications == 1 || (int)XamSettings.SchoolStopNotifications == 3;
                        DepartSchoolNotifications = (int)XamSettings.SchoolStopNotifications == 2 || (int)XamSettings.SchoolStopNotifications == 3;
                    }
                }
            }
            catch (Exception e)
            {
                Util.LogError(e);
            }
        }

        /// <summary>
        /// Builds the home-page picker items in display order. With ETAs shown, the ETA entry goes
        /// in at index 1, giving Map, ETA, MyStudents, Alerts.
        /// </summary>
        private List<string> GetHomePageList()
        {
            var list = new List<string>()
            {
                Translations.Map,
                Translations.MyStudents,
            Translations.Alerts
            };

            // HideETAs comes from the district-level Chipmunk settings, so the list can differ
            // between districts.
            if (!XamSettings.ChipmunkSettings.Value.HideETAs)
            {
                list.Insert(1, Translations.ETA);
            }

            return list;
        }


        /************* Control event handling ***************/
        async Task PopulateEmail()
        {
            // Any exception, including one from reading Username, is logged, and the label shows
            // an error instead of an address.
            try
            {
                var credential = await CredentialStore.RetreiveAsync(Constants.Get.ServiceName);
                this.EmailString = Translations.Email + ": " + credential.Username;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                this.EmailString = Translations.Email + ": Error";
            }
        }

        /// <summary>
        /// Fills the version, subscriber, OneSignal and endpoint labels once, in the constructor.
        /// The caller catches any exception from here.
        /// </summary>
        void PopulateDebugInfo()
        {
            var version = AppVersion.GetCurrentAppVersion();
            AppVersionString = Translations.Version + ": " + version.DisplayString;
            AppVersionBuildString = $"{Translations.VersionBuild}: {version.BuildString}";
            // An empty subscriber text means no student has been added yet, so a hint is shown in
            // place of the id.
            if (string.IsNullOrEmpty(SubscriberGuid.ToString()))
            {
                SubscriberGuidString = Translations.SubscriberGuid + " not available until a student has been added.";
            }
            else
            {
                SubscriberGuidString = Translations.SubscriberGuid + ":\n" + SubscriberGuid?.ToString();
            }

            OneSignalAppIdString = "AppID:\n" + XamSettings.OneSignalAppID.Value;
            // The subscription id is nullable; a missing id gets its own message rather than an
            // empty label.
            var id = OneSignalUtilities.GetSubscriptionID();
            if (id != null)
                OneSignalSubscriptionIdString = $"OneSignal Subscription ID:\n" + (id.HasValue ? id.GetValueOrDefault().ToString() : null);
            else
                OneSignalSubscriptionIdString = $"No subscription ID";
            // Shows the endpoint URL, then the quick code and client code in parentheses, e.g.
            // "Endpoint: url (ABC | 123)" with two tabs before the parentheses.
            EndpointString = $"{Translations.Endpoint}: {(string)ClientEndpointURL}\t\t({(string)QuickCode} | {(string)ClientCode})";

        }

        public async void OnAppearing()
        {
            // The ETA refresher loop is paused as soon as the page appears, before the internet
            // check, so it is paused even when that check fails.
            Chipmunk.ETA.ETARefresher.PauseLoop();

            // Stop here if no internet
            var hasInternet = await Util.HasInternet();
            // Without internet, the page keeps the values the constructor set; the email and
            // server-backed values are not loaded.
            if (!hasInternet)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                return;
            }

            // The tracker settings are checked before EnsureControlsMatchSettings reads them in
            // new mode.
            if (NewMode)
                await App.SafetyCheckTrackerSettings();
            await PopulateEmail();
            await EnsureControlsMatchSettings();
        }

        void HomePageChangedCommand()
        {
            // Turns the picker label back into the HomePage enum, so the label must be one
            // HomePageType can parse.
            XamSettings.StartupHomePage.Set(HomePageType.StringToHomePage(HomePage));
            XamSettings.UpdateAnalyticsSettings();
        }

        void AutoRefreshChangedCommand()
        {
            XamSettings.AutoRefreshEnabled.Set(ETAAutoRefresh);
            XamSettings.UpdateAnalyticsSettings();
        }

        async void DistanceUnitChangedCommand()
        {
            // Distance units exist only in the new ETA system, and the old system has no store for
            // them.
            if (!NewMode)
                return;

            var hasInternet = await Util.HasInternet();
            if (!hasInternet)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                return;
            }

            // Stores only a metric flag: any unit that FromTranslation does not map to Metric is
            // saved as non-metric.
            App.trackerSettings.data.RadiusUnitMetric = UnitUtil.FromTranslation(DistanceUnit) == Ralriren.Apps.Shared.Utilities.TurnsDistanceUnit.Metric;
            await App.trackerSettings.Write();
        }

        /// <summary>
        /// Used when push permission is denied. Both switches and both stored flags go off,
        /// settings are written once, then district notices are unsubscribed. In old mode it does
        /// nothing.
        /// </summary>
        async Task DisableNotifs()
        {
            if (!NewMode)
                return;

            RadiusNotifications = false;
            AlertNotifications = false;
            App.trackerSettings.data.RadiusNotifications = false;
            App.trackerSettings.data.AlertNotifications = false;
            await App.trackerSettings.Write();
            await OneSignalUtilities.UnsubscribeFromDistrictGeneralNotices();
        }

        /// <summary>
        /// StartCommand and EndCommand bracket the whole handler; the finally block runs EndCommand
        /// on every path, including the early returns.
        /// </summary>
        async void AlertNotificationsChangedCommand()
        {
            StartCommand();
            try
            {
                var hasInternet = await Util.HasInternet();
                if (!hasInternet)
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                    return;
                }

                // New mode: turning off writes the flag and unsubscribes. Turning on needs
                // permission first, then subscribes to the district and writes.
                if (XamSettings.UsesNewETAs.Value)
                {
                    if (!AlertNotifications)
                    {
                        App.trackerSettings.data.AlertNotifications = false;
                        await OneSignalUtilities.UnsubscribeFromDistrictGeneralNotices();
                        await App.trackerSettings.Write();
                        return;
                    }

                    if (!await NotificationsEnabled())
                    {
                        // A denial also turns off radius notifications, since none can be shown
                        // without permission.
                        await DisableNotifs();
                        Logger.Info("Alert Notifications was true, but disabled because permission was denied.");
                        return;
                    }

                    App.trackerSettings.data.AlertNotifications = true;
                    await OneSignalUtilities.SubscribeToDistrict();
                    await App.trackerSettings.Write();
                    return;
                }

                // Old mode: a denied switch is set back off and nothing is stored, so the earlier
                // setting stays.
                if (AlertNotifications && !await NotificationsEnabled())
                {
                    AlertNotifications = false;
                    return;
                }

                XamSettings.AlertNotifications.Set(AlertNotifications);
                XamSettings.UpdateAnalyticsSettings();
                // The tag value is "1" or "0"; EnsureControlsMatchSettings treats any value but
                // "0" as on.
                if ((bool)XamSettings.OneSignalInitialized)
                {
                    OneSignalUtilities.OneSignalSendTag(OneSignalConstants.OneSignalTag_AlertNotifications, AlertNotifications ? "1" : "0");
                }
            }
            catch (Exception e)
            {
                Util.LogError("AlertNotificationsChangedCommand()", e);

            }
            finally
            {
                EndCommand();
            }
        }

        async void RadiusNotificationsChangedCommand()
        {
            if (!NewMode)
                return;

            // The internet check comes before StartCommand, so returning here never reaches the
            // EndCommand in finally.
            var hasInternet = await Util.HasInternet();
            if (!hasInternet)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                return;
            }
            StartCommand();
            try
            {
                // Turning radius notifications off only writes the flag; unlike alert
                // notifications there is no OneSignal call.
                if (!RadiusNotifications)
                {
                    App.trackerSettings.data.RadiusNotifications = false;
                    await App.trackerSettings.Write();
                    return;
                }

                if (!await NotificationsEnabled())
                {
                    await DisableNotifs();
                    Logger.Info("Alert Notifications was true, but disabled because permission was denied.");
                    return;
                }

                App.trackerSettings.data.RadiusNotifications = true;
                await App.trackerSettings.Write();
                return;
            }
            catch (Exception e)
            {
                Util.LogError("RadiusNotificationsChangedCommand", e);
            }
            finally
            {
                EndCommand();
            }
        }

        async void VersionNumberClickedCommand()
        {
            // Works only in demo mode, and the rating popup opens only when Util.IsAppRatingShown
            // returns true.
            if (!(bool)DemoMode)
                return;

            if (Util.IsAppRatingShown())
            {
                await UIUtil.LaunchModal(new Chipmunk.Views.AppRatingPopUp(), true);
            }
        }

        /// <summary>
        /// Asks only when the user is not already opted in, and returns true without a prompt when
        /// they are. After a prompt, the OneSignal push subscription is opted in or out to match
        /// the answer, and the answer is returned.
        /// </summary>
        async Task<bool> NotificationsEnabled()
        {
            if (!OneSignal.User.PushSubscription.OptedIn)
            {
                var check = await OneSignal.Notifications.RequestPermissionAsync(true);
                if (check)
                    OneSignal.User.PushSubscription.OptIn();
                else
                    OneSignal.User.PushSubscription.OptOut();
                return check;
            }
            return true;
        }

        /// <summary>
        /// Re-reads every notification control from the active store after the page appears. In old
        /// mode it also copies OneSignal tag values back into XamSettings, which makes the tags the
        /// source of truth.
        /// </summary>
        async Task EnsureControlsMatchSettings()
        {
            if (XamSettings.UsesNewETAs.Value)
            {
                var settings = App.trackerSettings.data;
                // In new mode the subscriber label is replaced with the bare id fetched here,
                // without the label text PopulateDebugInfo adds.
                var id = await XamSettings.GetSubscriberGuid(true);
                SubscriberGuidString = id.ToString();
                AlertNotifications = settings.AlertNotifications;
                RadiusNotifications = settings.RadiusNotifications;

                return;
            }

            if (!(bool)XamSettings.OneSignalInitialized)
            {
                ETANotificationSelected = Translations.ETANotificationNone;
                AlertNotifications = false;
                ArriveSchoolNotifications = false;
                DepartSchoolNotifications = false;

                return;
            }
            var tags = await OneSignalUtilities.OneSignalGetTags();
            if (tags != null)
            {
                //Remove duplicate shared preferences
                List<string> keysToRemove = new List<string>();
                // Tags whose value starts with the SettingWrapper type-name prefix hold no usable
                // value. They are collected first and removed after the loop, since the dictionary
                // cannot change while it is being enumerated.
                foreach (var key in tags.Keys)
                {
                    if ((tags[key] as string).StartsWith("Ralriren.Apps.Shared.SettingWrapper"))
                    {
                        keysToRemove.Add(key);
                    }
                }

                foreach (var key in keysToRemove)
                {
                    tags.Remove(key);
                }

                //Check if object exists and is not empty
                var alertNotificationsOn = true;
                if (tags.ContainsKey(OneSignalConstants.OneSignalTag_AlertNotifications))
                {
                    alertNotificationsOn = ((string)tags[OneSignalConstants.OneSignalTag_AlertNotifications] != "0");
                }
                AlertNotifications = alertNotificationsOn;
                XamSettings.AlertNotifications.Set(alertNotificationsOn);

                // A missing ETA tag defaults to 15 minutes. A value other than 0, 5, 10 or 15
                // matches no branch and leaves both the picker and the stored minutes unchanged.
                var etaNotificationMinutes = "15";
                if (tags.ContainsKey(OneSignalConstants.OneSignalTag_ETANotificationTime))
                {
                    etaNotificationMinutes = (string)tags[OneSignalConstants.OneSignalTag_ETANotificationTime];
                }
                if (etaNotificationMinutes == "0")
                {
                    ETANotificationSelected = Translations.ETANotificationNone;
                    XamSettings.ETANotificationTime.Set(0);
                }
                else if (etaNotificationMinutes == "5")
                {
                    ETANotificationSelected = Translations.ETANotification5;
                    XamSettings.ETANotificationTime.Set(5);
                }
                else if (etaNotificationMinutes == "10")
                {
                    ETANotificationSelected = Translations.ETANotification10;
                    XamSettings.ETANotificationTime.Set(10);
                }
                else if (etaNotificationMinutes == "15")
                {
                    ETANotificationSelected = Translations.ETANotification15;
                    XamSettings.ETANotificationTime.Set(15);
                }
                // A missing school-stop tag defaults to 3, meaning both arrive and depart are on.
                var schoolStopTag = "3";
                if (tags.ContainsKey(OneSignalConstants.OneSignalTag_SchoolStopNotifications))
                {
                    schoolStopTag = (string)tags[OneSignalConstants.OneSignalTag_SchoolStopNotifications];
                }
                XamSettings.SchoolStopNotifications.Set(int.Parse(schoolStopTag));
                // SchoolStopNotifications is a bit mask: 1 = arrive, 2 = depart, 3 = both, 0 =
                // none. For example, a tag of 3 gives 3 & 1 = 1 and 3 & 2 = 2, so both switches
                // are on. Read from the tag: the arrive switch's handler stores its own mask.
                ArriveSchoolNotifications = ((int.Parse(schoolStopTag) & 1) > 0);
                DepartSchoolNotifications = ((int.Parse(schoolStopTag) & 2) > 0);

                // When any tags were dropped, the three change handlers are run against the values
                // just loaded. They are async void, so they run without being awaited.
                if (keysToRemove.Count > 0)
                {
                    SelectedETANotificationChangedCommand();
                    AlertNotificationsChangedCommand();
                    SchoolStopNotificationsChangedCommand();
                }
            }
            else
            {
                // With no tags at all, the controls show the defaults (15 minutes, everything on),
                // but XamSettings is not changed.
                ETANotificationSelected = Translations.ETANotification15;
                AlertNotifications = true;
                ArriveSchoolNotifications = true;
                DepartSchoolNotifications = true;
            }
        }

        async void SelectedETANotificationChangedCommand()
        {
            // Any choice other than None needs push permission. If it is denied, the picker goes
            // back to None and nothing is stored.
            if (ETANotificationSelected != Translations.ETANotificationNone && !await NotificationsEnabled())
            {
                ETANotificationSelected = Translations.ETANotificationNone;
                return;
            }

            // The previous minutes are kept so that an unchanged value skips the analytics update
            // and the tag send below.
            int oldVal = (int)XamSettings.ETANotificationTime;

            // Labels are compared with the translated strings, so the picker items must be the
            // same translations the constructor used. A label that matches none leaves the stored
            // minutes as they were.
            if (ETANotificationSelected == Translations.ETANotificationNone)
            {
                XamSettings.ETANotificationTime.Set(0);
            }
            else if (ETANotificationSelected == Translations.ETANotification5)
            {
                XamSettings.ETANotificationTime.Set(5);
            }
            else if (ETANotificationSelected == Translations.ETANotification10)
            {
                XamSettings.ETANotificationTime.Set(10);
            }
            else if (ETANotificationSelected == Translations.ETANotification15)
            {
                XamSettings.ETANotificationTime.Set(15);
            }

            if ((int)XamSettings.ETANotificationTime == oldVal)
                return;
            XamSettings.UpdateAnalyticsSettings();

            if ((bool)XamSettings.OneSignalInitialized)
            {
                // The tag is built from the setting's ToString(), while the school-stop handler
                // sends the mask's own ToString().
                OneSignalUtilities.OneSignalSendTag(OneSignalConstants.OneSignalTag_ETANotificationTime, XamSettings.ETANotificationTime.ToString());
            }
        }

        /// <summary>
        /// Builds the school-stop mask from the two switches and saves it only when it changed.
        /// </summary>
        async void SchoolStopNotificationsChangedCommand()
        {
            // When either switch is on and permission is denied, both switches go off and nothing
            // is stored.
            if ((ArriveSchoolNotifications || DepartSchoolNotifications) && !await NotificationsEnabled())
            {
                ArriveSchoolNotifications = false;
                DepartSchoolNotifications = false;
                return;
            }

            // Arrive adds 1 and depart adds 2: arrive alone gives 1, depart alone 2, both 3,
            // neither 0.
            int schoolStopMask = 0;
            if (ArriveSchoolNotifications)
                schoolStopMask++;
            if (DepartSchoolNotifications)
                schoolStopMask += 2;

            if ((int)XamSettings.SchoolStopNotifications == schoolStopMask)
                return;
            XamSettings.SchoolStopNotifications.Set(schoolStopMask);
            XamSettings.UpdateAnalyticsSettings();

            if ((bool)XamSettings.OneSignalInitialized)
            {
                OneSignalUtilities.OneSignalSendTag(OneSignalConstants.OneSignalTag_SchoolStopNotifications, schoolStopMask.ToString());
            }
        }

        protected async void HelpCommand()
        {
            await Util.LaunchHelp("SettingsPage");
        }

        protected async void SendFeedbackCommand()
        {
            await UIUtil.LaunchPage(new FeedbackPage("SettingsPage"), false);
        }

        protected async void DeleteAccountCommand()
        {
            var hasInternet = await Util.HasInternet();
            if (!hasInternet)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                return;
            }

            // Set only after the server deletion succeeds, so the catch block can tell a failure
            // before deletion from one during local cleanup.
            var Deleted = false;
            try
            {
                var response = await Application.Current.MainPage.DisplayAlert(Translations.DeleteAccount, Translations.DeleteAccountConfirmation, Translations.Yes, Translations.No);

                if (!response)
                    return;

                // In demo mode nothing is deleted, but the success alert and the return to the
                // quick-code page still run.
                if (!(bool)DemoMode)
                {
                    await App.Authentication.DeleteAccount(Translator.GetDefaultLanguageId());
                    Deleted = true;
                    await App.trackerSettings.Delete();
                    // The tracker settings are cleared after deletion; code that runs later must
                    // not expect them to exist.
                    App.trackerSettings = null;

                    await CredentialStore.DeleteAsync(Constants.Get.ServiceName);
                    SignedIn.Set(false);
                }

                await Application.Current.MainPage.DisplayAlert(Translations.Success, Translations.AccountDeleted, Translations.Ok);
                // The main page is replaced before the old navigation stack is popped to its root.
                Application.Current.MainPage = new Microsoft.Maui.Controls.NavigationPage(new QuickCodePage());
                XamSettings.SignedIn.Set(false);
                await Navigation.PopToRootAsync();
            }
            catch (Exception e)
            {
                // Once the server account is gone, a later failure still signs the user out and
                // returns to the quick-code page, and no error alert is shown.
                if (Deleted)
                {
                    App.trackerSettings = null;
                    Application.Current.MainPage = new Microsoft.Maui.Controls.NavigationPage(new QuickCodePage());

                    XamSettings.SignedIn.Set(false);
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    Util.LogError("Failed to delete account", e);
                    await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.FailedToDeleteAccount, Translations.Ok);
                }
            }
        }

        protected async void ViewTermsOfServiceCommand()
        {
            await UIUtil.LaunchPage(new TermsOfUsePage(false), false);
        }
        protected async void EditRadiusCommand()
        {
            // The radius page needs network access, so it opens only after the internet check
            // passes.
            var hasInternet = await Util.HasInternet();
            if (!hasInternet)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
                return;
            }

            await UIUtil.LaunchPage(new ChooseRadiusPage(null, null), false);
        }

        protected void TestLoggingCommand()
        {
            Logger.TestLogging();
        }

    }
}

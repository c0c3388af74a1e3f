using System.Collections.Concurrent;
using Chipmunk.ETA;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using OneSignalSDK.DotNet;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Xunit;
using AppStudentETA = Chipmunk.Models.StudentETA;
using AppStudentETA2 = Chipmunk.Models.StudentETA2;
using ServerStore = BPInfoServer.Store;

namespace Chipmunk.Tests;

/// <summary>
/// After the login: the main page's tabs (Map, ETA, My Students, Alerts), the menu, push and the app's
/// sleep and resume, and demo mode; then the rules they rest on.
/// </summary>
public class MainScreenTests
{
    /// <summary>Waits until the screen passes the test; returns it.</summary>
    static string Until(OnPhone on, Func<string, bool> test, double seconds = 20)
    {
        // Each pass lets the phone settle for up to two seconds before reading the screen; the
        // deadline is checked only after a failed test, so the last screen read is still tested,
        // and the timeout error carries it.
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            on.Phone.Settle(2);
            var screen = on.Screen;
            if (test(screen))
                return screen;
            if (DateTime.UtcNow > end)
                throw new TimeoutException("the screen never changed as expected:\n" + screen);
            // Pauses 200 ms between reads to give the app time to refresh.
            Thread.Sleep(200);
        }
    }

    // ---- jobs, through the phone and the server stand-ins ----

    [Fact]
    public async Task EmailLoginOpensTheMainPageSignedInAndRegistered()
    {
        await using var on = await OnPhone.Start();
        on.ToLogin();
        // Type returns the screen, where Login stays disabled with only the email filled in; a
        // wrong password then gives the failed-login message.
        Assert.Contains("[Login] (disabled)", on.Type("Email Address", "parent@example.com"));
        on.Type("Password", "Parent#2023");
        Assert.Contains(Translations.LoginFailed, on.Tap("[Login]"));

        on.Type("Password", "Parent#2024");
        var screen = on.Tap("[Login]");
        Assert.Contains("ETAPage", screen);
        // The bracketed tab is the selected one, so a fresh sign-in opens on the ETA tab.
        Assert.Contains("tabs: 1 Map  [2 ETA]  3 My Students  4 Alerts", screen);
        Assert.True(XamSettings.SignedIn.Value);
        Assert.Equal("parent@example.com", (await CredentialStore.RetreiveAsync(Constants.Get.ServiceName))!.Username);
        Assert.Equal(30, XamSettings.ChipmunkSettings.Value.RefreshRate);
        // The account's subscriber id is read on the server and must match the push external id
        // saved in preferences; the push user gets the district tag, and the server now keeps a
        // settings entry for that subscriber.
        var subscriber = on.OnServer((s, c) => ServerStore.FindAccount(c, "parent@example.com")!.SubscriberGuid);
        Assert.Equal(subscriber.ToString(), Preferences.Default.Get<string>("onesignal_external_id", null));
        Assert.Equal("NBDSB", OneSignal.User.GetTags()["districtid"]);
        on.OnServer((s, c) => Assert.True(s.UserSettings.ContainsKey(subscriber)));
    }

    [Fact]
    public async Task AzureADSignInLogsInWithTheServersToken()
    {
        await using var on = await OnPhone.Start();
        on.ToLogin();
        Assert.Contains("SIGN-IN", on.Tap("[Sign in with a Northbrook account]"));
        var screen = on.Do("parent@example.com");
        Assert.Contains("ETAPage", screen);
        Assert.Contains("Emma Carter", screen);
        // The chosen login method is saved in secure storage under LoginMethod.
        Assert.Equal("AzureADSSO", await SecureStorage.GetAsync("LoginMethod"));
        Assert.Equal("parent@example.com", (await CredentialStore.RetreiveAsync(Constants.Get.ServiceName))!.Username);
    }

    [Fact]
    public async Task LaterStartGoesStraightToTheMainPageUntilTheSavedLoginFails()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        // Boot restarts the app on the saved data; with a working saved login it opens the main
        // page directly.
        on.Boot();
        Assert.Contains("tabs: 1 Map  [2 ETA]", on.Phone.WaitFor("ETAPage"));

        // Changing the password on the server makes the saved login fail on the next start, which
        // lands on the login page with an error, and going back reaches the code page.
        on.OnServer((s, c) => ServerStore.FindAccount(c, "parent@example.com")!.Password = "Changed#2025");
        on.Boot();
        Assert.Contains(Translations.SorryErrorLogin, on.Phone.WaitFor("LoginPage"));
        Assert.Contains("QuickCodePage", on.Do("back"));
    }

    [Fact]
    public async Task MainPageOpensOnTheChosenTabAndHidesETAsWhenTheClientSaysSo()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        on.Do("menu");
        on.Tap("row: Settings");
        // The start-tab picker in Settings is moved from Map to Alerts, and the next start opens
        // on that tab.
        on.Pick("0:Map", "Alerts");
        on.Do("back");
        on.Boot();
        Assert.Contains("tabs: 1 Map  2 ETA  3 My Students  [4 Alerts]", on.Phone.WaitFor("AlertsPage"));

        // With ETAs hidden by the client, the ETA tab is gone and the remaining tabs are
        // renumbered.
        on.OnServer((s, c) => c.ChipmunkSettings["HideETAs"] = true);
        on.Boot();
        Assert.Contains("tabs: 1 Map  2 My Students  [3 Alerts]", on.Phone.WaitFor("AlertsPage"));
    }

    [Fact]
    public async Task EtaTabListsSortedETAsThatExpandAndKeepsThemFresh()
    {
        await using var on = await OnPhone.Start();
        // The three-second refresh rate is set before login so the app reads it when it signs in.
        on.OnServer((s, c) => c.ChipmunkSettings["RefreshRate"] = 3);
        var screen = on.LogIn();
        // The rows match App.GetSortedETAs in order, each showing the name and the ETA message.
        Assert.Equal(App.GetSortedETAs().Select(e => e.StudentName + " | " + e.ETAMessageText), OnPhone.Rows(screen));
        Assert.Matches(@"\n\d+\. \d\n", screen);   // the countdown to the next refresh

        screen = on.Tap("row: Emma Carter");
        Assert.Contains("Central High School | ", screen);
        Assert.Contains("Route: Route 246 - Vehicle: Bus 34", screen);

        // Unlinking removes a student on the server; Until waits for the app's own refresh loop to
        // show it, first as one row and then as the no-ETA message.
        on.Unlink("Liam");
        Until(on, s => OnPhone.Rows(s).Count == 1 && OnPhone.Rows(s)[0].StartsWith("Emma Carter"));
        on.Unlink("Emma");
        Until(on, s => s.Contains(Translations.NoETAsAvailable));
    }

    [Fact]
    public async Task MapShowsTheChosenStudentsStopSchoolBusPathAndRadius()
    {
        await using var on = await OnPhone.Start();
        // Liam's shuttle left two minutes ago: the bus is on its way to his stop (minute 4).
        OnPhone.WaitOutMidnight();
        var now = DateTime.Now;
        // The run's start is now's minute minus two, taken modulo 20 and kept within 0 to 20: at
        // 08:30 it is 508 % 20 = 8, and at 00:01 it is (-1 % 20 + 20) % 20 = 19.
        on.OnServer((s, c) => c.Runs.First(r => r.Vehicle == "Bus 12").Start = TimeSpan.FromMinutes(((now.TimeOfDay.TotalMinutes - 2) % 20 + 20) % 20));
        on.LogIn();
        var screen = on.Do("tab 1");
        Assert.Contains("picker \"Select Student\"", screen);
        Assert.Contains("Liam Carter", screen);
        Assert.Contains("Emma Carter", screen);

        screen = on.Pick("picker \"Select Student\"", "Liam Carter");
        // Choosing the student on that run shows the two-minute ETA, the stop, school and bus
        // pins, the bus path and a 1500 m circle around the stop.
        Assert.Contains("ETA 2 Minutes", screen);
        Assert.Contains("map: Stop Position (43.57345,-79.73884); Bus Position (", screen);
        Assert.Contains("School Position (43.5805,-79.7445)", screen);
        Assert.Contains("(path of 2 points from 43.569,-79.733", screen);
        Assert.Contains("(circle around 43.57345,-79.73884, radius 1500 m)", screen);

        // The refresh button keeps the bus pin, and the edit button opens the radius page.
        Assert.Contains("Bus Position", on.Tap("[image refreshcircle.png]"));
        Assert.Contains("ChooseRadiusPage", on.Tap("[image editcircle.png]"));

        // With no ETAs left the map drops its pins, on the refresh and when it shows again.
        on.Do("back");
        on.Unlink("Liam");
        on.Unlink("Emma");
        // Sleeping past three seconds lets the refresh fetch anew; switching away and back checks
        // that showing the map again also leaves no pins.
        Thread.Sleep(3100);
        on.Tap("[image refreshcircle.png]");
        on.Do("tab 2");
        Assert.DoesNotContain("Position", on.Do("tab 1"));
    }

    [Fact]
    public async Task MyStudentsListsTheAccountsStudentsAndWarnsWhenAddingIsOff()
    {
        await using var on = await OnPhone.Start();
        // Adding students is turned off on the server, so the tab warns and shows no add button,
        // while still listing the students with their grades.
        on.OnServer((s, c) => c.ChipmunkSettings["AllowAddStudent"] = false);
        on.LogIn();
        var screen = on.Do("tab 3");
        Assert.Equal(new[] { "Emma Carter | Grade 10", "Liam Carter | Grade 5" }, OnPhone.Rows(screen));
        Assert.Contains(Translations.AddStudentDisabledWarning, screen);
        Assert.DoesNotContain("addcircle", screen);
    }

    [Fact]
    public async Task AlertsShowWithTheirIconsOpenOnATapAndSayWhenThereAreNone()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        var screen = on.Do("tab 4");
        // Each alert row shows its type's icon, and tapping the school alert opens it in full.
        Assert.Contains("row: Severe weather warning | Transportation may be delayed today.\n   (image generalalert.png)", screen);
        Assert.Contains("(image busalert.png)", screen);
        Assert.Contains("(image schoolalert.png)", screen);
        Assert.Contains("ALERT: Central High School early dismissal\nBuses leave the school at 2:00 PM on Friday.", on.Tap("row: Central High School"));
        on.Do("1");

        // The cleared alerts show only after a fetch that the throttle allows, started by the
        // refresh button.
        on.OnServer((s, c) => c.Alerts.Clear());
        Thread.Sleep(3100);   // the ETAs are fetched at most once in 3 seconds
        Assert.Contains(Translations.NoAlertsAvailable, on.Tap("[image refreshcircle.png]"));
    }

    [Fact]
    public async Task MenuOpensItsPagesAndSignsOut()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        // The menu rows come in this order; each page opens with its header line, and back
        // followed by menu reopens the menu for the next row.
        Assert.Equal(new[] { "Settings", "Help", "Message Transportation", "Send Feedback", "Logout" }, OnPhone.Rows(on.Do("menu")));
        foreach (var (row, page) in new[] { ("Settings", "SettingsPage"), ("Message Transportation", "MessageTransportationPage"), ("Help", "HelpPage"), ("Send Feedback", "FeedbackPage") })
        {
            Assert.Contains("==================== " + page, on.Tap("row: " + row));
            on.Do("back");
            on.Do("menu");
        }
        // Logout returns to the code page and clears SignedIn.
        Assert.Contains("QuickCodePage", on.Tap("row: Logout"));
        Assert.False(XamSettings.SignedIn.Value);
    }

    [Fact]
    public async Task TappedNotificationRefreshesAndSleepStopsTheLoopUntilResume()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        on.Unlink("Liam");
        // The wait lets the notification's refresh fetch anew, so the unlinked student is gone
        // from the screen it returns.
        Thread.Sleep(3100);
        Assert.DoesNotContain("Liam", on.Do("notify Bus 12|Your bus is near"));

        // Sleep halts the refresh countdown, which stays unchanged for 2.5 seconds, and resume
        // starts it moving again.
        on.Do("sleep");
        var asleep = ETAProperties.Instance.RefreshCountdown;
        Thread.Sleep(2500);
        Assert.Equal(asleep, ETAProperties.Instance.RefreshCountdown);
        on.Do("resume");
        Thread.Sleep(2500);
        Assert.NotEqual(asleep, ETAProperties.Instance.RefreshCountdown);
    }

    [Fact]
    public async Task FailedETAFetchChecksTheSavedLoginAgainAndSendsAChangedPasswordToSignIn()
    {
        await using var on = await OnPhone.Start();
        on.LogIn("Lakeview County", password: "Lakeview#2024");
        // The password change and the token revocation are made together under a lock on the
        // store.
        lock (on.Store)
        {
            var lakeview = on.Store.FindClient("lakeview")!;
            var parent = ServerStore.FindAccount(lakeview, "parent@example.com")!;
            parent.Password = "Changed#2025";
            on.Store.RevokeTokens(lakeview, parent);
        }
        // The token's obtained time is moved a minute back and the throttle waited out; the
        // refresh's failed fetch makes the app test the saved login, which now fails, and the app
        // ends on the code page.
        OAuth2.TokenObtainedUtc = DateTime.UtcNow.AddMinutes(-1);
        Thread.Sleep(3100);
        Assert.Contains("QuickCodePage", on.Tap("[image refreshcircle.png]"));
    }

    [Fact]
    public async Task DemoCodeRunsTheTabsWithoutTheServerAndSignsOutToWelcome()
    {
        await using var on = await OnPhone.Start();
        on.ToQuickCode();
        await on.Server.StopAsync();
        var screen = on.LogInToDemo();
        Assert.Equal(new[] { "Albert Smith", "Rebecca Smith", "Nick Smith" }, OnPhone.Rows(screen).Select(r => r.Split(" | ")[0]));
        Assert.Contains("Bus Position", on.Do("tab 1"));
        Assert.Contains("Rebecca Smith | Grade 10", on.Do("tab 3"));
        Assert.Contains("Severe Weather Warning", on.Do("tab 4"));

        // A later start in demo mode goes straight to the main page.
        on.Boot();
        // In demo mode a later start opens the main page, and logout leads to the welcome page
        // instead of the code page.
        on.Phone.WaitFor("ETAPage");
        on.Do("menu");
        Assert.Contains("WelcomePage", on.Tap("row: Logout"));
    }

    [Fact]
    public async Task RadiusDemoBusMovesFromOneRefreshToTheNext()
    {
        // The demo bus is made once a run of the app (for the demo code of that moment): this run's is new.
        typeof(ETARetriever).GetField("_demoTracker", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.SetValue(null, null);
        await using var on = await OnPhone.Start();
        on.ToQuickCode();
        on.LogInToDemo("radiusdemous");
        // Takes the first line holding the map's pins; First throws if the screen has none.
        string Map(string screen) => screen.Split('\n').First(l => l.Contains("map: "));
        var before = Map(on.Do("tab 1"));
        Assert.Contains("Bus Position", before);
        Thread.Sleep(10500);   // the demo bus moves on every 9.9 seconds
        // A refresh after more than one move must show a different map line.
        Assert.NotEqual(before, Map(on.Tap("[image refreshcircle.png]")));
    }

    // ---- rules ----

    [Fact]
    public async Task DemoCodesEndingOrStartingWithUsAreTheUSDemo()
    {
        await using var on = await OnPhone.Start();
        // Demo mode is on, so the quick code decides IsCanadaDemo: only the code with us at
        // neither end is the Canada demo.
        XamSettings.DemoMode.Set(true);
        foreach (var (code, canada) in new[] { ("usdemo", false), ("radiusdemo", true), ("RadiusDemoUS", false) })
        {
            XamSettings.QuickCode.Set(code);
            Assert.Equal(canada, XamSettings.IsCanadaDemo);
        }
    }

    [Fact]
    public async Task ETAsSortByReasonThenThoseWithAnETAByTimeThenByName()
    {
        await using var on = await OnPhone.Start();
        AppStudentETA2 Eta(string name, ETAUnavailableReason reason, double seconds) =>
            new(new Ralriren.Apps.Shared.Services.BPInfo.Models.StudentETA2 { StudentName = name, UnavailableReason = reason, ETATime = seconds, ETAAvailable = true });
        // The tracker settings are cleared, and the list is built on the UI thread before sorting.
        App.trackerSettings = null;
        App.studentETAs = new ConcurrentBag<IStudentETA>(on.Phone.Ui.Invoke(() => new[]
        {
            Eta("Nora", ETAUnavailableReason.BusNotReporting, 0),
            Eta("Ben", ETAUnavailableReason.Unknown, 0),
            Eta("Cara", ETAUnavailableReason.Unknown, 600),
            Eta("Adam", ETAUnavailableReason.Unknown, 600),
            Eta("Dan", ETAUnavailableReason.Unknown, 120),
        }));
        // The unknown reason sorts before bus-not-reporting; within it, times go up, the tie at
        // 600 seconds goes by name, and a zero time sorts after the real ones.
        Assert.Equal(new[] { "Dan", "Adam", "Cara", "Ben", "Nora" }, App.GetSortedETAs().Select(e => e.StudentName));
    }

    [Fact]
    public void RouteETAsSayHowLongUntilTheBusOrWhyThereIsNone()
    {
        var now = DateTime.Now;
        string Clock(DateTime t) => " (" + t.ToString("h:mm tt") + ")";
        // Ten minutes ahead reads as minutes with the planned clock time.
        var soon = new AppStudentETA { ETAUnavailableMessage = "", PlannedArrival = now.AddMinutes(10) };
        Assert.Equal(Translations.ETA + " 10 " + Translations.Minutes + Clock(soon.PlannedArrival), soon.ETAMessageText);
        // A planned 50 minutes plus 900 seconds late makes 65 minutes, shown as 1 hour 5 minutes
        // with the expected clock time.
        var later = new AppStudentETA { ETAUnavailableMessage = "", PlannedArrival = now.AddMinutes(50), SecondsDifferentFromPlanned = 900 };
        Assert.Equal(Translations.ETA + " 1 " + Translations.Hours + " 5 " + Translations.Minutes + Clock(later.ExpectedArrival), later.ETAMessageText);
        // Twenty seconds away counts as due.
        var due = new AppStudentETA { ETAUnavailableMessage = "", PlannedArrival = now.AddSeconds(20) };
        Assert.Equal(Translations.BusDue + Clock(due.PlannedArrival), due.ETAMessageText);
        // A serviced stop in the past shows the planned time; the skipped flag then takes over and
        // drops the time.
        var passed = new AppStudentETA { ETAUnavailableMessage = "", PlannedArrival = now.AddMinutes(-5), StopServiced = true };
        Assert.Equal(Translations.StopAlreadyServiced + Clock(passed.PlannedArrival), passed.ETAMessageText);
        passed.StopSkipped = true;
        Assert.Equal(Translations.StopSkipped, passed.ETAMessageText);

        AppStudentETA From(bool available, ETAUnavailableReason reason) =>
            new(new Ralriren.Apps.Shared.Services.BPInfo.Models.StudentETA { ETAAvailable = available, UnavailableReason = reason, PlannedStopArrival = now.AddMinutes(10) });
        // Too far from the stop gives its message even when the ETA is available; an unavailable
        // finished route is red, and an available unknown one is black.
        Assert.Equal(Translations.BusIsTooFarAwayForETA, From(true, ETAUnavailableReason.TooFarFromBusStop).ETAMessageText);
        Assert.Equal(Colors.Red, From(false, ETAUnavailableReason.RouteFinished).ETAMessageColour);
        Assert.Equal(Translations.ETAUnavailableRouteFinished, From(false, ETAUnavailableReason.RouteFinished).ETAMessageText);
        Assert.Equal(Colors.Black, From(true, ETAUnavailableReason.Unknown).ETAMessageColour);
    }

    [Fact]
    public async Task EachETAMethodTheServerRejectsSwitchesTheAppToTheOther()
    {
        await using (var on = await OnPhone.Start())
        {
            // The second client serves route ETAs, so the app stays on the older method and holds
            // route ETA objects.
            Assert.Contains("Olivia Jones", on.LogIn("Lakeview County", password: "Lakeview#2024"));
            Assert.False(XamSettings.UsesNewETAs.Value);
            Assert.All(App.studentETAs, e => Assert.IsType<AppStudentETA>(e));
        }

        // Northbrook serves only the newer method: a phone still on route ETAs moves over.
        await using var north = await OnPhone.Start();
        north.LogIn();
        // With the older method forced on the first client and the list emptied, one fetch on the
        // UI thread switches to the newer method and loads two newer ETAs.
        XamSettings.UsesNewETAs.Set(false);
        App.studentETAs = new ConcurrentBag<IStudentETA>();
        await north.Phone.Ui.Invoke(() => ETARetriever.RetrieveETAs());
        Assert.True(XamSettings.UsesNewETAs.Value);
        Assert.Equal(2, App.studentETAs.Count);
        Assert.All(App.studentETAs, e => Assert.IsType<AppStudentETA2>(e));
    }

    [Fact]
    public async Task SavedLoginChecksFailOnAChangedPasswordAnUnreachableServerOrAnOldApp()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        Task<bool> Ui(Func<Task<bool>> check) => on.Phone.Ui.Invoke(check);
        // All four checks pass right after login.
        Assert.True(await Ui(Util.HasSavedLogin));
        Assert.True(await Ui(Util.TestSavedLogin));
        Assert.True(await Ui(() => Util.TestEndpoint()));
        Assert.True(await Ui(() => Util.TestMinimumVersion()));

        on.OnServer((s, c) => c.MinimumAppVersion["Major"] = 99);
        // The version check is started before its dialog is answered and completes false only
        // after Do closes the update prompt.
        var version = Ui(() => Util.TestMinimumVersion());
        Assert.Contains(Translations.UpdateRequired, on.Phone.WaitFor(Translations.UpdateRequired));
        on.Do("1");
        Assert.False(await version);

        on.OnServer((s, c) => ServerStore.FindAccount(c, "parent@example.com")!.Password = "Changed#2025");
        // HasSavedLogin still passes after the password change, while TestSavedLogin asks the
        // server and fails.
        Assert.True(await Ui(Util.HasSavedLogin));
        Assert.False(await Ui(Util.TestSavedLogin));

        // Nothing listens on port 1, so the endpoint test fails; an empty endpoint URL leaves no
        // saved login at all.
        XamSettings.ClientEndpointURL.Set("http://127.0.0.1:1/clients/northbrook");
        Assert.False(await Ui(() => Util.TestEndpoint()));
        XamSettings.ClientEndpointURL.Set("");
        Assert.False(await Ui(Util.HasSavedLogin));
    }

    [Fact]
    public async Task StartTabFollowsTheSettingAndFallsBackToTheMapWhenETAsAreHidden()
    {
        await using var on = await OnPhone.Start();
        // Default client settings keep the ETA tab, so the page opens on the chosen students tab
        // with four tabs.
        XamSettings.ChipmunkSettings.Set(new ChipmunkSettings());
        XamSettings.StartupHomePage.Set(HomePage.ManageStudentsPage);
        var main = on.Phone.Ui.Invoke(() => new MainPage());
        Assert.Equal(Translations.MyStudents, main.CurrentPage.Title);
        Assert.Equal(4, main.Children.Count);

        // With ETAs hidden and the ETA tab chosen for start, the page opens on the map, drops the
        // ETA tab and rewrites the start setting to the map.
        XamSettings.ChipmunkSettings.Set(new ChipmunkSettings { HideETAs = true });
        XamSettings.StartupHomePage.Set(HomePage.EtaPage);
        main = on.Phone.Ui.Invoke(() => new MainPage());
        Assert.Equal(Translations.Map, main.CurrentPage.Title);
        Assert.DoesNotContain(main.Children, c => c.Title == Translations.ETA);
        Assert.Equal(HomePage.MapPage, XamSettings.StartupHomePage.Value);
    }
}

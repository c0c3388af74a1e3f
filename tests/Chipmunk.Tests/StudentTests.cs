using System.Globalization;
using System.Text.Json.Nodes;
using BPInfoServer;
using Chipmunk.ViewModels;
using Microsoft.Maui.Maps;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Xunit;
using ServerStore = BPInfoServer.Store;

namespace Chipmunk.Tests;

/// <summary>
/// A student's information, adding and removing a student and the alert radius, through the phone and
/// the server stand-ins; then the rules they rest on.
/// </summary>
public class StudentTests
{
    /// <summary>
    /// First throws if no Northbrook student has that first name, so a misspelt name fails the test
    /// here rather than later.
    /// </summary>
    static Guid StudentGuid(OnPhone on, string firstName) => on.OnServer((s, c) => c.Students.First(st => st.FirstName == firstName).StudentGuid);

    /// <summary>The radii the app saved for the account, by student and stop.</summary>
    static JsonNode Radii(OnPhone on) => on.OnServer((s, c) =>
        JsonNode.Parse(s.UserSettings[ServerStore.FindAccount(c, "parent@example.com")!.SubscriberGuid])!["RadiusDistance"]!);

    /// <summary>The numbered lines below the page's bar, without their numbers.</summary>
    static List<string> Lines(string screen) =>
        screen[(screen.IndexOf("--------------------") + 20)..].Split('\n')
            .Select(l => System.Text.RegularExpressions.Regex.Match(l, @"^\d+\. (.*)$")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToList();

    // ---- jobs, through the phone and the server stand-ins ----

    [Fact]
    public async Task TappedStudentShowsTheirDetailsStopsAndScansInTimeOrder()
    {
        // Each test gets its own server and its own settings folder. Disposing the result quits
        // the phone and stops the server.
        await using var on = await OnPhone.Start();
        // The afternoon stop listed first: the server's scans then come out of time order.
        on.OnServer((s, c) => c.Students.First(st => st.FirstName == "Emma").Stops.Reverse());
        // Takes the default first start, with the Northbrook client and the parent's login,
        // through to the main page.
        on.LogIn();
        // Tab 3 of the main page lists the account's students.
        on.Do("tab 3");
        var screen = on.Tap("row: Emma Carter");
        Assert.Contains("tabs: [1 Student]  2 Transportation  3 Scans", screen);
        // Lines keeps only the numbered lines after the 20-dash bar, so this is the Student tab's
        // content in display order.
        Assert.Equal(new[] { "Emma Carter", "Central High School", "Grade 10", "Home", "25 Maple Grove Rd, Northbrook, ON X0X 0X0" }, Lines(screen));

        Assert.Equal(new[]
        {
            "To School", "7:38 AM", "25 Maple Grove Rd", "7A", "Route 246 (CHS_013 AM)", "Northbrook Coach Lines", "8:00 AM", "Central High School",
            "From School", "3:00 PM", "Central High School", "7A", "Route 246 (CHS_013 PM)", "Northbrook Coach Lines", "3:22 PM", "25 Maple Grove Rd",
        }, Lines(on.Do("tab 2")));

        // After the first line is dropped, every other line is parsed as a scan time. Its text
        // from the fifth character on must match "MMM d, h:mm tt", e.g. "Mar 5, 7:41 AM". With no
        // year in the text, each date gets the current year.
        var scans = Lines(on.Do("tab 3")).Skip(1).Where((l, i) => i % 2 == 0)
            .Select(t => DateTime.ParseExact(t[4..], "MMM d, h:mm tt", CultureInfo.InvariantCulture)).ToList();
        Assert.NotEmpty(scans);
        // Because every date gets the current year, scans across New Year would put December after
        // January. Moving December back a year restores the real order: for example, Dec 30 and
        // Jan 2 become Dec 30 of last year and Jan 2 of this year.
        if (scans.Any(t => t.Month == 12) && scans.Any(t => t.Month == 1))
            scans = scans.Select(t => t.Month == 12 ? t.AddYears(-1) : t).ToList();
        // Equal to its own sorted copy means the times never go backwards.
        Assert.Equal(scans.OrderBy(t => t), scans);

        // A student another phone removed meanwhile: the page says what the server answered.
        on.Do("back");
        // The student is removed only on the server. The phone's list still shows Liam, so the tap
        // asks for a student the server no longer has.
        on.Unlink("Liam");
        screen = on.Tap("row: Liam Carter");
        Assert.Contains("ALERT: " + Translations.Error + "\n", screen);
        Assert.Contains("No student with guid", screen);
        on.Do("1");

        // Without scans and seats the page has two tabs and no seat.
        on.OnServer((s, c) => { c.ChipmunkSettings["ShowStudentScans"] = false; c.ChipmunkSettings["ShowStudentSeat"] = false; });
        // Boot restarts the app with the same stored settings. It is already logged in, so it
        // opens on the ETA page and fetches the changed client settings.
        on.Boot();
        on.Phone.WaitFor("ETAPage");
        on.Do("tab 3");
        Assert.Contains("tabs: [1 Student]  2 Transportation\n", on.Tap("row: Emma Carter"));
        screen = on.Do("tab 2");
        Assert.Contains("Route 246 (CHS_013 AM)", screen);
        // "7A" was the seat; with ShowStudentSeat off, it is not shown.
        Assert.DoesNotContain("7A", screen);
    }

    [Fact]
    public async Task DemoStudentInformationLeavesOutTransferDropOffs()
    {
        await using var on = await OnPhone.Start();
        on.ToQuickCode();
        on.LogInToDemo();
        on.Do("tab 3");
        Assert.Contains("Southwood Middle School", on.Tap("row: Nick Smith"));
        // Only the lines that end in AM or PM are kept, which leaves just the stop times.
        var stops = Lines(on.Do("tab 2"));
        // The change of bus: the transfer pickup (8:35 AM) stays, the transfer drop-off (8:34 AM) goes.
        Assert.Equal(new[] { "8:23 AM", "8:35 AM", "8:47 AM", "3:35 PM", "8:35 AM", "4:03 PM" },
            stops.Where(l => l.EndsWith(" AM") || l.EndsWith(" PM")));
    }

    [Fact]
    public async Task StudentMatchingTheDistrictsRecordsIsAddedToTheListAndTheETAs()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        on.Do("tab 3");
        var screen = on.Tap("[image addcircle.png]");
        Assert.Contains("AddStudentPage", screen);
        // The button stays disabled until every field the form wants has a value.
        Assert.Contains("[Add Student] (disabled)", screen);

        on.Type("Entry \"Student Number\"", "100890");
        on.Type("date:", "2012-06-15");
        // Typing part of a name filters the school list down to the matches.
        screen = on.Type("Entry \"School\"", "west");
        Assert.Equal(new[] { "West Heights Elementary" }, OnPhone.Rows(screen));
        on.Tap("row: West Heights Elementary");
        screen = on.Type("Home Street Number", "84");
        Assert.Contains("[Add Student]\n", screen);
        // The wrong street number: the district has no such student.
        Assert.Contains(AddStudentResultsHelpers.GetErrorMessage(AddStudentResults.FailedToAddStudent), on.Tap("[Add Student]"));

        // With street number 48 the district's records match, and the student added is Noah Patel.
        on.Type("Home Street Number", "48");
        Thread.Sleep(3100);   // the ETAs are fetched at most once in 3 seconds
        screen = on.Tap("[Add Student]");
        Assert.Contains("ManageStudentsPage", screen);
        Assert.Equal(new[] { "Emma Carter | Grade 10", "Noah Patel | Grade 8", "Liam Carter | Grade 5" }, OnPhone.Rows(screen));
        // The ETA tab gets a row for the new student as well.
        Assert.Contains(OnPhone.Rows(on.Do("tab 2")), r => r.StartsWith("Noah Patel | "));
    }

    [Fact]
    public async Task RemovedStudentLeavesTheListTheETAsAndTheRadiiOnlyOnceConfirmed()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        var emma = StudentGuid(on, "Emma");
        var screen = on.Do("tab 3");
        Assert.Equal(new[] { "Emma Carter | Grade 10", "Liam Carter | Grade 5" }, OnPhone.Rows(screen));
        Thread.Sleep(3100);   // the ETAs are fetched at most once in 3 seconds

        Assert.Contains(Translations.RemoveStudentConfirm, on.Tap("[Remove]"));
        // After Cancel, both students are still listed.
        Assert.Equal(2, OnPhone.Rows(on.Do(Translations.Cancel)).Count);
        on.Tap("[Remove]");
        screen = on.Do(Translations.Ok);
        Assert.Equal(new[] { "Liam Carter | Grade 5" }, OnPhone.Rows(screen));
        // Radii parses the account's saved settings from the server. A student whose key is
        // missing gives null, so Liam's radii stay and Emma's are gone.
        Assert.NotNull(Radii(on)[StudentGuid(on, "Liam").ToString()]);
        Assert.Null(Radii(on)[emma.ToString()]);
        // An ETA row starts with the student's name, followed by " | ".
        Assert.Equal(new[] { "Liam Carter" }, OnPhone.Rows(on.Do("tab 2")).Select(r => r.Split(" | ")[0]));

        // Removed on the server meanwhile (the list shown is older): removing it here fails, and says so.
        on.Do("tab 3");
        // Clearing every link on the server leaves the phone showing a student the server no
        // longer lists for the account.
        on.OnServer((s, c) => s.Links.Clear());
        on.Tap("[Remove]");
        Assert.Contains("ALERT: " + Translations.RemoveStudent + "\n" + Translations.RemoveStudentFailed + "\n", on.Do(Translations.Ok));
    }

    [Fact]
    public async Task SavedRadiusIsStoredForTheAccountAndUsedByTheMapAndTheETAs()
    {
        await using var on = await OnPhone.Start();
        // Liam's shuttle leaves now: the bus is about 670 m from his stop.
        void LeaveNow() => on.OnServer((s, c) => c.Runs.First(r => r.Vehicle == "Bus 12").Start = TimeSpan.FromMinutes(DateTime.Now.TimeOfDay.TotalMinutes % 20));
        // WaitOutMidnight runs before LeaveNow, because the start is taken from the current time.
        // For example, at 14:07 (847 minutes into the day) the start becomes 847 % 20 = 0:07.
        OnPhone.WaitOutMidnight();
        LeaveNow();
        on.LogIn();
        var liam = StudentGuid(on, "Liam").ToString();
        on.Do("tab 1");
        on.Pick("picker \"Select Student\"", "Liam Carter");
        var screen = on.Tap("[image editcircle.png]");
        Assert.Contains("picker \"\": Liam Carter", screen);
        Assert.Contains("picker \"\": 12 Cedar Lane", screen);
        // The slider shows 40 for the metric default of 1500 m, the same pairing as the theory
        // below.
        Assert.Contains("slider: 40 (0..100)", screen);
        Assert.Contains("1.5km", screen);

        Assert.Contains(Translations.ChoosingALargerRadius, on.Type("slider", "95"));
        Assert.Contains("(circle around 43.57345,-79.73884, radius 2900 m)", on.Do("1"));
        Assert.DoesNotContain("ALERT", on.Type("slider", "96"));
        screen = on.Type("slider", "0");
        // Slider 0 gives the metric minimum of 500 m, both in the label and on the map circle.
        Assert.Contains("500m", screen);
        Assert.Contains("radius 500 m)", screen);
        on.Tap("[Save]");
        // Liam has a single stop, which is now 500. Emma's first stop keeps the 1500 m default.
        Assert.Equal(500, Radii(on)[liam]!.AsObject().Single().Value!.GetValue<int>());
        Assert.Equal(1500, Radii(on)[StudentGuid(on, "Emma").ToString()]!.AsObject().First().Value!.GetValue<int>());

        Assert.Contains("(circle around 43.57345,-79.73884, radius 500 m)", on.Do("back"));
        LeaveNow();
        Thread.Sleep(3100);   // the ETAs are fetched at most once in 3 seconds
        on.Do("tab 2");
        // The bus is about 670 m away, which is beyond the saved 500 m radius, so no ETA is given
        // for Liam.
        Assert.Contains("Liam Carter | " + Translations.BusIsTooFarAwayForETA, OnPhone.Rows(on.Tap("[image refreshcircle.png]")));
    }

    // ---- rules ----

    [Fact]
    public async Task AddStudentFormShowsTheFieldsOfTheClientsAuthenticationTypeAndWantsThemAll()
    {
        await using var on = await OnPhone.Start();
        on.OnServer((s, c) => c.AddStudent["StudentIDString"] = "");
        on.LogIn();
        on.Do("tab 3");
        var fields = new[] { ("Student ID", "id"), ("Alternate ID", "alt"), ("First Name", "first"), ("Last Name", "last"), ("date:", "birth"), ("School", "school"), ("picker \"Grade\"", "grade"), ("Home Street Number", "street") };
        // Sets the client's authentication type on the server and opens the form. It returns the
        // short names of the fields whose labels appear, then cancels back to the list.
        string Shown(int type)
        {
            on.OnServer((s, c) => c.AddStudent["StudentAuthenticationType"] = type);
            var lines = Lines(on.Tap("[image addcircle.png]"));
            var shown = string.Join(" ", fields.Where(f => lines.Any(l => l.Contains(f.Item1))).Select(f => f.Item2));
            Assert.Contains("ManageStudentsPage", on.Tap("[Cancel]"));
            return shown;
        }
        Assert.Equal("id birth school street", Shown(5));
        Assert.Equal("alt school grade street", Shown(7));
        Assert.Equal("first last birth school grade", Shown(11));

        on.Tap("[image addcircle.png]");
        on.Type("First Name", "Noah");
        on.Type("Last Name", "Patel");
        var screen = on.Type("date:", "2012-06-15");
        // Before a school is chosen, the Grade picker has no choices and is disabled.
        Assert.Contains("picker \"Grade\": (none) —  (disabled)", screen);
        on.Type("Entry \"School\"", "west");
        // Choosing the school loads its grades, and a grade is wanted from then on.
        screen = on.Tap("row: West Heights Elementary");
        // Each choice is shown as "index:grade". Pick finds the index by matching "index:"
        // followed by the choice, so "8" selects index 1.
        Assert.Contains("picker \"Grade\": (none) — 0:5, 1:8\n", screen);
        Assert.Contains("[Add Student] (disabled)", screen);
        Assert.Contains("[Add Student]\n", on.Pick("picker \"Grade\"", "8"));
    }

    [Theory]
    [InlineData(TurnsDistanceUnit.Metric, 40, 1500)]
    [InlineData(TurnsDistanceUnit.Imperial, 50, 1931.208)]
    public void SliderRunsFromTheSmallestToTheLargestRadiusOfTheUnit(TurnsDistanceUnit unit, double slider, double meters)
    {
        var radius = new ChooseRadiusViewModel();
        // distUnit is private, so it is set by reflection; this sets the unit without going
        // through the page.
        typeof(ChooseRadiusViewModel).GetField("distUnit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(radius, unit);
        // Imperial runs from 0.4 to 2 miles, which is 643.736 m to 3218.68 m.
        var (smallest, largest) = unit == TurnsDistanceUnit.Metric ? (500, 3000) : (0.4 * 1609.34, 2 * 1609.34);

        Assert.Equal(smallest, radius.ScaleSliderValue(0).Meters, 3);
        Assert.Equal(largest, radius.ScaleSliderValue(100).Meters, 3);
        // The scale is linear. Metric slider 40 gives 500 + 0.4 × 2500 = 1500. Imperial slider 50
        // gives the midpoint, (643.736 + 3218.68) / 2 = 1931.208.
        Assert.Equal(meters, radius.ScaleSliderValue(slider).Meters, 3);
        // GetSliderValue inverts ScaleSliderValue, to three decimals.
        Assert.Equal(slider, radius.GetSliderValue(Distance.FromMeters(meters)), 3);
    }

    [Fact]
    public async Task TrackerSettingsFollowTheAccountsStopsAndGiveANewStopTheRadiusInUse()
    {
        await using var on = await OnPhone.Start();
        // The client's default is set to 1700, which differs from the unit's 1500, so the test can
        // tell which default a new stop got.
        on.OnServer((s, c) => c.ChipmunkSettings["DefaultRadius"] = 1700);
        on.LogIn();
        Guid emma = StudentGuid(on, "Emma"), liam = StudentGuid(on, "Liam"), noah = StudentGuid(on, "Noah");
        Dictionary<Guid, Dictionary<Guid, int>> Radii() => App.trackerSettings!.data!.RadiusDistance;
        // Runs the settings code on the UI thread, as the app does. Invoke returns the Task
        // started there, and awaiting it waits for that work to finish.
        Task Ui(Func<Task> f) => on.Phone.Ui.Invoke(f);
        async Task Match(Guid? removing = null) => await Ui(() => App.trackerSettings!.EnsureStudentsAndStopsMatch(null, removing));
        // Links a student to the parent's account directly on the server, as another phone adding
        // him would.
        void Link(Guid student) => on.OnServer((s, c) => s.Links.Add(new Link { SubscriberGuid = ServerStore.FindAccount(c, "parent@example.com")!.SubscriberGuid, StudentGuid = student }));

        // First made with the unit's own default for each of the account's stops.
        Assert.Equal(new[] { emma, liam }, Radii().Keys.OrderBy(g => g == liam));
        // Three stops in all: two of Emma's and one of Liam's, each starting at 1500.
        Assert.Equal(new[] { 1500, 1500, 1500 }, Radii().Values.SelectMany(r => r.Values));

        // One radius in use everywhere: a new stop gets it.
        foreach (var stops in Radii().Values)
            foreach (var stop in stops.Keys.ToList())
                stops[stop] = 800;
        // The changed radii are written before matching, so matching works from the saved
        // settings.
        await Ui(() => App.trackerSettings!.Write());
        Link(noah);
        await Match();
        Assert.Equal(800, Radii()[noah].Values.Single());

        // Several radii in use: a new stop gets the client's default; a student gone loses his radii.
        on.Unlink("Noah");
        // Emma's first stop now differs from the other stops, so more than one radius is in use.
        Radii()[emma][Radii()[emma].Keys.First()] = 1200;
        await Ui(() => App.trackerSettings!.Write());
        await Match();
        Assert.False(Radii().ContainsKey(noah));
        Link(noah);
        await Match();
        Assert.Equal(1700, Radii()[noah].Values.Single());
        // Emma keeps both her values: the 1200 just set and the 800 from before.
        Assert.Equal(new[] { 1200, 800 }, Radii()[emma].Values);

        // The student being removed loses his radii even while the server still lists him.
        await Match(liam);
        Assert.False(Radii().ContainsKey(liam));
        Assert.True(Radii().ContainsKey(emma));
    }
}

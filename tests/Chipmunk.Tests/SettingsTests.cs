/*
 * Drives the signed-in app end to end through OnPhone and checks two things: what the screen text
 * shows, and what reached the server store or the OneSignal tags. The screen is read as text
 * lines, with rows, switches, pickers and buttons written as labelled lines. The small helpers
 * below find a control by the line index of its label, so they depend on that layout. Boot
 * restarts the app against the same store, which is how the tests check that choices persist
 * across launches. Static XamSettings values are read and set on the phone's UI thread through
 * Phone.Ui.Invoke.
 */
using System.Text.Json.Nodes;
using BPInfoServer;
using Chipmunk.Models;
using Chipmunk.Utilities;
using OneSignalSDK.DotNet;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Xunit;

namespace Chipmunk.Tests;

/// <summary>
/// After login: settings, deleting the account, messages to transportation, the app rating and feedback,
/// through the phone stand-in and the server stand-in.
/// </summary>
public class SettingsTests
{
    /// <summary>The Northbrook parent's account on the server.</summary>
    static Account Parent(OnPhone on) => on.OnServer((s, c) => Store.FindAccount(c, "parent@example.com")!);

    /// <summary>
    /// Every settings-area test reaches its page this way, so changing a menu row's label breaks
    /// all of them.
    /// </summary>
    static void OpenMenu(OnPhone on, string item)
    {
        // The menu must open before its rows can be tapped.
        on.Do("menu");
        on.Tap("row: " + item);
    }

    /// <summary>The switch that follows its label.</summary>
    static string SwitchAfter(OnPhone on, string label) => on.Line(on.Phone.Find(label) + 1);

    /// <summary>
    /// A switch is on the line right after its label, so the toggle goes to the label's line index
    /// plus one.
    /// </summary>
    static void Toggle(OnPhone on, string label) => on.Do($"toggle {on.Phone.Find(label) + 1}");

    /// <summary>
    /// The stars are consecutive lines starting at the first empty star. The nth star is that index
    /// plus n - 1, so for 4 stars the tap lands three lines below the first.
    /// </summary>
    static void Stars(OnPhone on, int stars) => on.Do($"tap {on.Phone.Find("[☆]") + stars - 1}");

    [Fact]
    public async Task SettingsAreSavedAndHoldAfterARestart()
    {
        await using var on = await OnPhone.Start();
        // Refusing notifications here is why turning alerts back on later asks for the permission
        // again.
        on.LogIn(notifications: "Don't allow");
        OpenMenu(on, "Settings");
        Assert.Contains("Email: parent@example.com", on.Screen);

        Toggle(on, "Auto refresh");
        on.Pick("0:Map", "Map");
        on.Pick("0:Metric", "Imperial");
        Toggle(on, "Radius notifications");
        Toggle(on, "Alert notifications");
        // Turning alerts off removes the district tag from the device's OneSignal tags.
        Assert.DoesNotContain(Constants.OneSignalTag_DistrictID, OneSignal.User.GetTags().Keys);
        // Turned on again, it asks for the permission the phone was refused at the first start.
        Toggle(on, "Alert notifications");
        Assert.Contains("ALLOW", on.Screen);
        on.Do("Don't allow");
        // The permission was refused, so the switch stays off even though it was tapped on.
        Assert.Contains("switch: off", SwitchAfter(on, "Alert notifications"));

        // The server keeps the settings as a JSON string keyed by the account's subscriber GUID.
        var saved = JsonNode.Parse(on.Store.UserSettings[Parent(on).SubscriberGuid])!;
        Assert.False(saved["AlertNotifications"]!.GetValue<bool>());
        Assert.False(saved["RadiusNotifications"]!.GetValue<bool>());
        // Choosing Imperial is saved as RadiusUnitMetric false.
        Assert.False(saved["RadiusUnitMetric"]!.GetValue<bool>());

        on.Tap("Terms of service");
        Assert.Contains("TermsOfUsePage", on.Screen);
        // Opened from settings, the terms page shows no agree button, unlike during login.
        Assert.DoesNotContain("[I Agree]", on.Screen);

        // After the restart the permission is asked again because it was refused. The app then
        // opens on the map tab that was chosen as the start page.
        on.Boot();
        on.Phone.WaitFor("ALLOW");
        on.Do("Don't allow");
        // The [1 Map] entry on the tabs line shows that the start page choice survived the
        // restart.
        Assert.Contains("[1 Map]", on.Phone.WaitFor("tabs:"));
        OpenMenu(on, "Settings");
        // Every value changed before the restart reads back unchanged.
        Assert.Contains("switch: off", SwitchAfter(on, "Auto refresh"));
        Assert.Contains("picker \"\": Map", on.Screen);
        Assert.Contains("picker \"\": Imperial", on.Screen);
        Assert.Contains("switch: off", SwitchAfter(on, "Radius notifications"));
        Assert.Contains("switch: off", SwitchAfter(on, "Alert notifications"));
    }

    [Fact]
    public async Task VersionTapInDemoModeOpensTheRatingPopupAndSendsNothing()
    {
        await using var on = await OnPhone.Start();
        on.ToQuickCode();
        on.LogInToDemo();
        OpenMenu(on, "Settings");
        // A countdown of 1 makes the next rating check show the prompt, as the countdown test
        // below traces.
        on.Phone.Ui.Invoke(() => XamSettings.AppRatingCountdown.Set(1));
        on.Tap("Version:");
        Assert.Contains("AppRatingPopUp", on.Screen);

        Stars(on, 4);
        on.Tap("[Submit]");
        // The dialog after submitting is answered with Launched, and the app returns to the
        // settings page.
        on.Do("Launched");
        Assert.Contains("SettingsPage", on.Screen);
        // In demo mode the rating is never posted to the server.
        Assert.Empty(on.Store.Ratings);
    }

    [Fact]
    public async Task DeletedAccountLosesItsSettingsAndSavedLoginAndCanNoLongerLogIn()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        Guid subscriber = Parent(on).SubscriberGuid;
        // Logging in creates the server-side settings entry that the deletion must remove.
        Assert.True(on.Store.UserSettings.ContainsKey(subscriber));
        OpenMenu(on, "Settings");

        on.Tap("Delete account");
        Assert.Contains(Translations.DeleteAccountConfirmation, on.Screen);
        // Declining the confirmation leaves the account untouched.
        on.Do("No");
        Assert.Contains("SettingsPage", on.Screen);
        on.Tap("Delete account");
        on.Do("Yes");
        Assert.Contains(Translations.AccountDeleted, on.Screen);
        on.Do("OK");
        // After deletion the app returns to the quick code page, as on a first start.
        Assert.Contains("QuickCodePage", on.Screen);
        Assert.DoesNotContain(on.Store.FindClient("northbrook")!.Accounts, a => a.Email == "parent@example.com");
        Assert.False(on.Store.UserSettings.ContainsKey(subscriber));

        // The restart opens on the quick code page, which shows the saved login is gone too.
        // Logging in again with the old credentials then fails.
        on.Boot();
        on.Phone.WaitFor("QuickCodePage");
        on.Tap("[Next]");
        on.Do("I Agree");
        on.Type("Email Address", "parent@example.com");
        on.Type("Password", "Parent#2024");
        on.Tap("[Login]");
        Assert.Contains(Translations.LoginFailed, on.Screen);
    }

    [Fact]
    public async Task MessageGoesToTheChosenStudentsAndTheConversationShowsNewestFirst()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        OpenMenu(on, "Message Transportation");
        // The store's list is held by reference and read after each send.
        var messages = on.Store.Messages;

        on.Type("Type message here", "Emma is sick today");
        on.Tap("sent.png");
        // A message with no student chosen is stopped on the phone and nothing is posted.
        Assert.Contains(Translations.PleaseSelectStudent, on.Screen);
        on.Do("OK");
        Assert.Empty(messages);

        on.Pick("picker", "Emma Carter");
        // Empty text with a student chosen sends nothing.
        on.Type("Type message here", "");
        on.Tap("sent.png");
        Assert.Empty(messages);

        on.Type("Type message here", "Emma is sick today");
        on.Tap("sent.png");
        Assert.Single(messages);
        // A successful send clears the entry. Appending a newline lets the match succeed even when
        // the entry is the last screen line.
        Assert.Contains("Entry \"Type message here\": \n", on.Screen + "\n");

        // Multiple Students posts one message per student, so two students add two entries, three
        // in all.
        on.Pick("picker", "Multiple Students");
        on.Type("Type message here", "No bus for both tomorrow");
        on.Tap("sent.png");
        Assert.Equal(3, messages.Count);
        Assert.Equal(2, messages.Count(m => m["Message"]!.GetValue<string>() == "No bus for both tomorrow"));
        // The newer message's row appears above the older one.
        Assert.True(on.Screen.IndexOf("row: No bus for both tomorrow") < on.Screen.IndexOf("row: Emma is sick today"));

        // A message the server refuses is reported, and the text stays for another try.
        on.OnServer((s, c) => c.ChipmunkSettings["ParentMessagesEnabled"] = false);
        on.Type("Type message here", "Late again");
        on.Tap("sent.png");
        Assert.Contains(Translations.FailedToSendMessage, on.Screen);
        // Dismissing the error returns a screen with the text still in the entry.
        Assert.Contains("Entry \"Type message here\": Late again", on.Do("OK"));
    }

    [Fact]
    public async Task DemoMessagesStayOnThePhone()
    {
        await using var on = await OnPhone.Start();
        on.ToQuickCode();
        on.LogInToDemo();
        OpenMenu(on, "Message Transportation");
        // The demo conversation starts with a canned message.
        Assert.Contains("row: I will be driving my children to school today", on.Screen);

        on.Pick("picker", "Albert Smith");
        on.Type("Type message here", "Albert has a dentist appointment");
        on.Tap("sent.png");
        // The first row line carries a prefix before the first '. '. Splitting once there leaves
        // the row text, which shows the new message at the top.
        Assert.StartsWith("row: Albert has a dentist appointment", on.Line(on.Phone.Find("row: ")).Split(". ", 2)[1]);
        // Demo sends never reach the server.
        Assert.Empty(on.Store.Messages);
    }

    [Fact]
    public async Task MapAsksForARatingThatReachesTheServerThenFeedbackOrAStoreReview()
    {
        await using var on = await OnPhone.Start();
        // Emma's runs start at midnight every day, so her stop has been serviced whatever the time (after 0:08).
        var northbrook = on.Store.FindClient("northbrook")!;
        var emma = northbrook.Students.First(s => s.FirstName == "Emma");
        // Runs are matched through the RunId of the student's stops, so only her runs are changed.
        foreach (var run in northbrook.Runs.Where(r => emma.Stops.Any(st => st.RunId == r.RunId)))
            (run.Days, run.Start) = ("UMTWRFS", TimeSpan.Zero);
        on.LogIn();
        on.Phone.Ui.Invoke(() => XamSettings.AppRatingCountdown.Set(1));
        MapOnEmma(on);
        // The prompt opens with Submit disabled until a star is chosen.
        Assert.Contains("[Submit] (disabled)", on.Phone.WaitFor("AppRatingPopUp"));

        Stars(on, 2);
        on.Tap("[Submit]");
        // Every submitted rating is posted, low ones included.
        Assert.Equal(2, on.Store.Ratings.Single()["Rating"]!.GetValue<int>());
        // A two-star rating asks for help through feedback.
        Assert.Contains(Translations.ChipmunkAppRatingHelpUs, on.Screen);
        on.Tap("[Send Feedback]");
        // The feedback page opens with the Rating category already chosen.
        Assert.Contains("FeedbackPage", on.Phone.WaitFor("picker \"\": Rating"));

        // The countdown is set before the restart so the prompt comes again on the next map visit.
        on.Phone.Ui.Invoke(() => XamSettings.AppRatingCountdown.Set(1));
        on.Boot();
        on.Phone.WaitFor("tabs:");
        MapOnEmma(on);
        on.Phone.WaitFor("AppRatingPopUp");
        Stars(on, 5);
        on.Tap("[Submit]");
        // The dialog is answered with Error, then Rate Us is tapped. The popup closes and the
        // five-star rating is still posted.
        on.Do("Error");
        on.Tap("[" + Translations.RateUs + "]");
        Assert.DoesNotContain("AppRatingPopUp", on.Screen);
        Assert.Equal(5, on.Store.Ratings.Last()["Rating"]!.GetValue<int>());

        // After a rating has been followed through to the store review, a countdown of 1 no longer
        // brings the popup back.
        on.Phone.Ui.Invoke(() => XamSettings.AppRatingCountdown.Set(1));
        on.Boot();
        on.Phone.WaitFor("tabs:");
        MapOnEmma(on);
        Assert.DoesNotContain("AppRatingPopUp", on.Screen);
    }

    /// <summary>The map tab showing Emma (the students are listed in ETA order, which depends on the time).</summary>
    static void MapOnEmma(OnPhone on)
    {
        // Switching to the map tab may already show the popup or have the student selected. She is
        // picked only otherwise, because the student order follows ETAs and so the clock.
        var screen = on.Do("tab 1");
        if (!screen.Contains("AppRatingPopUp") && !screen.Contains("[Emma Carter] (tap)"))
            on.Pick("Select Student", "Emma Carter");
    }

    [Fact]
    public async Task FeedbackAfterLoginCarriesTheAccountTheChoicesAndTheDevice()
    {
        await using var on = await OnPhone.Start();
        on.LogIn();
        OpenMenu(on, "Send Feedback");
        // Choosing ETAs brings required student and time pickers, and Submit stays disabled until
        // both are set.
        on.Pick("0:Push Notifications", "ETAs");
        on.Type("Editor", "The bus came early today");
        Assert.Contains("[Submit] (disabled)", on.Screen);
        on.Pick("picker \"Student\"", "Emma Carter");
        Assert.Contains("[Submit] (disabled)", on.Screen);
        on.Pick("picker \"Time\"", "PM");
        Assert.DoesNotContain("[Submit] (disabled)", on.Screen);

        // Allowing email contact fills the entry with the account's address.
        Toggle(on, "Email");
        Assert.Contains("Entry \"\": parent@example.com", on.Screen);
        // An address with no ending after the domain name disables Submit.
        on.Type("Entry", "parent@example");
        Assert.Contains("[Submit] (disabled)", on.Screen);
        on.Type("Entry", "parent@example.com");
        on.Tap("[Submit]");
        Assert.Contains(Translations.FeedbackThanks, on.Screen);
        // Closing the thanks dialog leaves the feedback page.
        on.Do("Close");
        Assert.DoesNotContain("FeedbackPage", on.Screen);

        var sent = on.Store.Feedback.Single();
        // The category is sent as the enum's number.
        Assert.Equal((int)Category.ETAs, sent["Category"]!.GetValue<int>());
        Assert.True(sent["ContactAllowed"]!.GetValue<bool>());
        // Data is a JSON string nested inside the feedback JSON, with form, device and
        // user-settings sections.
        var data = JsonNode.Parse(sent["Data"]!.GetValue<string>())!;
        Assert.Equal("PM", data["Form Information"]!["Time"]!.GetValue<string>());
        Assert.Equal("ETAPage", data["Form Information"]!["From Page"]!.GetValue<string>());
        // The Student field holds the parent-child link GUID rather than the student GUID. The
        // link is therefore found by subscriber and by student.
        var emma = on.Store.Links.First(l => l.SubscriberGuid == Parent(on).SubscriberGuid
            && on.Store.FindClient("northbrook")!.Students.First(s => s.StudentGuid == l.StudentGuid).FirstName == "Emma");
        Assert.Equal(emma.SubscriberChildGuid.ToString(), data["Form Information"]!["Student"]!.GetValue<string>());
        Assert.NotNull(data["Device Information"]!["Model"]);
        Assert.Equal(Parent(on).SubscriberGuid.ToString(), data["ChipmunkUserSettings"]!["SubscriberGuid"]!.GetValue<string>());
    }

    [Fact]
    public async Task RatingPromptComesOnTheThirdServicedStopThenEveryFifthUntilTurnedOff()
    {
        await using var on = await OnPhone.Start();
        on.Phone.Ui.Invoke(() =>
        {
            // Each call counts down. The third call shows the prompt and the eighth shows it
            // again, which fits a countdown that restarts at 5 after showing.
            Assert.Equal(new[] { false, false, true, false, false, false, false, true },
                Enumerable.Range(0, 8).Select(_ => Util.IsAppRatingShown()).ToArray());

            // Disabling the modal stops the prompt, and afterwards the countdown reads 5.
            XamSettings.AppRatingModalEnabled.Set(false);
            Assert.False(Util.IsAppRatingShown());
            Assert.Equal(5, (int)XamSettings.AppRatingCountdown);
        });
    }

    [Fact]
    public async Task FeedbackCategoriesDependOnLoginAndStudentsAndAskForWhatTheyNeed()
    {
        // Logged out, the account-based categories are left out. Logged in with zero students,
        // push notifications come first but ETAs are still left out.
        var loggedOut = FeedbackCategory.GetFeedbackCategories(false, 0).Select(c => c.Category).ToList();
        Assert.DoesNotContain(Category.PushNotifs, loggedOut);
        Assert.DoesNotContain(Category.ETAs, loggedOut);
        Assert.Equal(Category.PushNotifs, FeedbackCategory.GetFeedbackCategories(true, 0).First().Category);
        Assert.DoesNotContain(FeedbackCategory.GetFeedbackCategories(true, 0), c => c.Category == Category.ETAs);

        // Lakeview's parent has one student: a category that needs one picks her.
        await using var on = await OnPhone.Start();
        // Logs in to the client whose parent has a single student.
        on.LogIn("Lakeview County", password: "Lakeview#2024");
        OpenMenu(on, "Send Feedback");
        on.Pick("0:Push Notifications", "ETAs");
        // With one student, the required student picker is filled without a choice.
        Assert.Contains("picker \"Student\": Olivia Jones", on.Screen);
        on.Type("Editor", "Late again");
        // Submit stays disabled because the category still needs its other required choice.
        Assert.Contains("[Submit] (disabled)", on.Screen);

        // Optional pickers don't hold Submit back; a category without them hides them.
        on.Pick("0:Push Notifications", "Push Notifications");
        // Push notifications show an optional student picker.
        Assert.Contains("picker \"" + Translations.StudentOptional + "\"", on.Screen);
        Assert.DoesNotContain("[Submit] (disabled)", on.Screen);
        on.Pick("0:Push Notifications", "Logging In");
        // A category without pickers hides both of them.
        Assert.DoesNotContain("picker \"Student", on.Screen);
        Assert.DoesNotContain("picker \"Time", on.Screen);
    }

    [Fact]
    public async Task OlderETANotificationChoicesGoToOneSignalTagsAndAreReadBackFromThem()
    {
        await using var on = await OnPhone.Start();
        on.LogIn("Lakeview County", password: "Lakeview#2024");
        OpenMenu(on, "Settings");
        // This client uses the older ETA notification settings, which are kept in OneSignal tags
        // as strings.
        on.Pick("0:Off", Translations.ETANotification5);
        Toggle(on, "Depart school notifications");
        Toggle(on, "Alert notifications");
        var tags = OneSignal.User.GetTags();
        // Choices are stored as text: minutes "5", the school stop setting "1", alerts "0".
        Assert.Equal("5", tags[OneSignalConstants.OneSignalTag_ETANotificationTime]);
        Assert.Equal("1", tags[OneSignalConstants.OneSignalTag_SchoolStopNotifications]);
        Assert.Equal("0", tags[OneSignalConstants.OneSignalTag_AlertNotifications]);

        on.Boot();
        on.Phone.WaitFor("tabs:");
        OpenMenu(on, "Settings");
        Assert.Contains("picker \"\": " + Translations.ETANotification5, on.Screen);
        // A school stop value of "1" reads back as arrive on and depart off, and "2" as the
        // reverse.
        Assert.Contains("switch: on", SwitchAfter(on, "Arrive at school notifications"));
        Assert.Contains("switch: off", SwitchAfter(on, "Depart school notifications"));
        Assert.Contains("switch: off", SwitchAfter(on, "Alert notifications"));

        // The tags win over what the phone kept; a tag holding a setting's type name is dropped and sent again.
        OneSignal.User.AddTags(new Dictionary<string, string>
        {
            [OneSignalConstants.OneSignalTag_ETANotificationTime] = "10",
            [OneSignalConstants.OneSignalTag_SchoolStopNotifications] = "2",
            [OneSignalConstants.OneSignalTag_AlertNotifications] = "Ralriren.Apps.Shared.SettingWrapper`1[System.Boolean]",
        });
        // Going back and reopening settings reads the tags again.
        on.Do("back");
        OpenMenu(on, "Settings");
        Assert.Contains("picker \"\": " + Translations.ETANotification10, on.Screen);
        Assert.Contains("switch: off", SwitchAfter(on, "Arrive at school notifications"));
        Assert.Contains("switch: on", SwitchAfter(on, "Depart school notifications"));
        Assert.Contains("switch: on", SwitchAfter(on, "Alert notifications"));
        // The alert tag holding a type name reads as on and is rewritten as "1".
        Assert.Equal("1", OneSignal.User.GetTags()[OneSignalConstants.OneSignalTag_AlertNotifications]);
        on.Phone.Ui.Invoke(() =>
        {
            // The phone's own settings now hold the values read from the tags.
            Assert.Equal(10, (int)XamSettings.ETANotificationTime);
            Assert.Equal(2, (int)XamSettings.SchoolStopNotifications);
        });
    }
}

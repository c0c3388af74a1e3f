using System.Net;
using System.Net.Sockets;
using Chipmunk.Models;
using Chipmunk.ViewModels;
using Chipmunk.Views;
using Microsoft.Maui.Graphics;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services;
using Ralriren.Apps.Shared.Services.BPInfo;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Xunit;

namespace Chipmunk.Tests;

/// <summary>
/// Before login: choosing the organisation, creating an account, resetting a password, help and feedback,
/// through the phone stand-in and the server stand-in.
/// </summary>
public class BeforeLoginTests
{
    /// <summary>A port that takes connections and never answers.</summary>
    internal static TcpListener Silent()
    {
        // Port 0 lets the system pick a free port; once started, the listener's backlog takes
        // connections that nothing ever reads, so an HTTP request to it waits until the client
        // gives up.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return listener;
    }

    /// <summary>
    /// Reads back the port the system picked, so it needs a listener that Silent has already
    /// started.
    /// </summary>
    internal static string UrlOf(TcpListener listener) => $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";

    /// <summary>
    /// The shown page's BindingContext is read on the UI thread and cast to the expected view
    /// model; a wrong T throws InvalidCastException.
    /// </summary>
    static T Model<T>(OnPhone on) => on.Phone.Ui.Invoke(() => (T)on.Phone.ShownPage.BindingContext);

    [Fact]
    public async Task OrganisationIsChosenFromTheListOrByCodeThenItsDisclaimerIsAccepted()
    {
        await using var on = await OnPhone.Start();
        on.ToQuickCode();
        Assert.Contains("0:Northbrook DSB, 1:Lakeview County", on.Phone.WaitFor("Lakeview County"));
        Assert.Contains("[Verify] (disabled)", on.Screen);

        on.Type("Entry", "nosuchcode");
        on.Tap("[Verify]");
        // An unknown code shows its message in red and offers no Next button; emptying the entry
        // disables Verify again.
        Assert.Contains(Translations.InvalidAccessCode, on.Screen);
        Assert.Equal(Colors.Red, Model<QuickCodePageViewModel>(on).ValidationMessageColor);
        Assert.DoesNotContain("[Next]", on.Screen);
        on.Type("Entry", "");
        Assert.Contains("[Verify] (disabled)", on.Screen);

        // No answer within the five seconds.
        using (var silent = Silent())
        {
            Constants.mClientEndpointAPI = UrlOf(silent);
            on.Type("Entry", "northbrook");
            // The tap goes through on.Phone directly, and WaitFor allows 15 seconds, well over the
            // app's own wait.
            on.Phone.Tap(on.Phone.Find("[Verify]"));
            on.Phone.WaitFor(Translations.ServerUnavailableTryAgain, 15);
            Constants.mClientEndpointAPI = on.Url;
        }

        // Picking from the list verifies the client as well, and the message gives its full name
        // in forest green.
        on.Pick("picker", "Northbrook DSB");
        Assert.Contains(Translations.SelectionVerified + " Northbrook District School Board.", on.Screen);
        Assert.Equal(Colors.ForestGreen, Model<QuickCodePageViewModel>(on).ValidationMessageColor);

        on.Tap("[Next]");
        Assert.Contains("Arrival times are estimates", on.Screen);
        // Cancelling the disclaimer returns to the code page with ClientCode still empty, so the
        // client is saved only once the disclaimer is accepted.
        on.Do("Cancel");
        Assert.Contains("QuickCodePage", on.Screen);
        Assert.Equal("", on.Phone.Ui.Invoke(() => (string)XamSettings.ClientCode));

        on.Tap("[Next]");
        on.Do("I Agree");
        Assert.Contains("LoginPage", on.Screen);
        on.Phone.Ui.Invoke(() =>
        {
            // XamSettings are read on the UI thread; the endpoint URL ends with the chosen
            // client's path.
            Assert.Equal("Northbrook DSB", (string)XamSettings.ClientCode);
            Assert.EndsWith("/clients/northbrook", (string)XamSettings.ClientEndpointURL);
        });
    }

    [Fact]
    public async Task DemoCodeIsAcceptedWithoutTheServerAndSetsTheDemoMode()
    {
        await using var on = await OnPhone.Start();
        on.ToQuickCode();
        await on.Server.StopAsync();

        on.Type("Entry", "RadiusDemoUS");
        on.Tap("[Verify]");
        Assert.Contains(Translations.QuickCodeVerified + " BusPlanner Demo.", on.Screen);
        on.Tap("[Next]");

        Assert.Contains("LoginPage", on.Screen);
        Assert.Contains("Entry \"Email Address\"", on.Screen);
        on.Phone.Ui.Invoke(() =>
        {
            // The code ends in US, so this is the US demo rather than the Canada one, and it uses
            // the newer ETAs.
            Assert.True(XamSettings.DemoMode);
            Assert.True(XamSettings.UsesNewETAs);
            Assert.False(XamSettings.IsCanadaDemo);
        });
    }

    [Fact]
    public async Task LoginPageShowsTheButtonsItsClientEnables()
    {
        await using var on = await OnPhone.Start();
        var settings = on.Store.FindClient("northbrook")!.LoginSettings;
        settings["EmailLoginEnabled"] = false;
        settings["SSO2Enabled"] = true;
        settings["SSO2ButtonText"] = "Staff sign-in";
        settings["SSO3Enabled"] = true;
        on.ToLogin();

        // Email login off hides the email field and the account link, the second SSO button shows
        // its configured text, and the third shows the Azure AD label.
        Assert.Contains("[Sign in with a Northbrook account]", on.Screen);
        Assert.Contains("[Staff sign-in]", on.Screen);
        Assert.Contains("[" + Translations.AzureADLogin + "]", on.Screen);
        Assert.DoesNotContain("Email Address", on.Screen);
        Assert.DoesNotContain("[Create an account]", on.Screen);
    }

    [Fact]
    public async Task CreatedAccountIsFilledIntoTheLoginPage()
    {
        await using var on = await OnPhone.Start();
        on.ToLogin();
        on.Tap("[Create an account]");
        Assert.Contains(" - Be 8 characters long", on.Screen);

        // An email without a dotted domain keeps Create Account disabled; the mismatched passwords
        // alone do not, as the next tap shows.
        on.Type("Entry \"Email Address\"", "new.parent@example");
        on.Type("Entry \"Password\"", "Summer2025");
        on.Type("Confirm Password", "Summer2024");
        Assert.Contains("[Create Account] (disabled)", on.Screen);

        on.Type("Entry \"Email Address\"", "parent@example.com");
        on.Tap("[Create Account]");
        // With a valid email the button is enabled, and the checks run on the tap: matching
        // passwords first, then the uppercase rule.
        Assert.Contains(Translations.PasswordsDoNotMatch, on.Screen);
        on.Type("Entry \"Password\"", "summer2024");
        on.Type("Confirm Password", "summer2024");
        on.Tap("[Create Account]");
        Assert.Contains(Translations.PasswordsMustHaveUppercase, on.Screen);

        on.Type("Entry \"Password\"", "Summer2024");
        on.Type("Confirm Password", "Summer2024");
        // A valid form first asks for the collection notice; agreeing sends the request, and an
        // email already on the server is refused by name.
        Assert.Contains(Translations.CollectionNotice, on.Tap("[Create Account]"));
        Assert.Contains("Name parent@example.com is already taken.", on.Do("I Agree"));

        on.Type("Entry \"Email Address\"", "new.parent@example.com");
        // The notice agreed to above is not asked for again on this page; success returns to the
        // login page with the new email and password filled in.
        on.Tap("[Create Account]");
        Assert.Contains("LoginPage", on.Screen);
        var login = Model<LoginPageViewModel>(on);
        Assert.Equal(("new.parent@example.com", "Summer2024"), (login.email, login.password));
    }

    [Fact]
    public async Task ForgottenPasswordIsResetWithTheEmailedCode()
    {
        await using var on = await OnPhone.Start();
        on.ToLogin();
        // The email typed on the login page is carried into the reset page.
        on.Type("Entry \"Email Address\"", "nobody@example.com");
        on.Tap("Password Reset");
        Assert.Contains("Entry \"Email Address\": nobody@example.com", on.Screen);
        Assert.Contains(Translations.NoAccountMatchingEmail, on.Tap("[Send Verification Code]"));
        // Do answers the alert so the reset page takes input again.
        on.Do("1");

        on.Type("Entry \"Email Address\"", "parent@example.com");
        Assert.Contains("An email has been sent to you", on.Tap("[Send Verification Code]"));
        on.Do("1");
        string first = on.Store.VerificationCodeFor("northbrook", "parent@example.com")!;
        on.Tap("[Resend Verification Email]");
        on.Do("1");
        string code = on.Store.VerificationCodeFor("northbrook", "parent@example.com")!;
        Assert.NotEqual(first, code);

        on.Type("Verification code", first);
        on.Type("Entry \"Password\"", "Autumn2025");
        on.Type("Confirm Password", "Autumn2025");
        // A stale code is rejected even with a valid password, and with the right code the
        // password rules still apply.
        Assert.Contains(Translations.InvalidVerificationCode, on.Tap("[Set Password]"));
        on.Do("1");
        on.Type("Verification code", code);
        on.Type("Entry \"Password\"", "autumn2025");
        on.Type("Confirm Password", "autumn2025");
        Assert.Contains(Translations.PasswordsMustHaveUppercase, on.Tap("[Set Password]"));
        on.Do("1");

        on.Type("Entry \"Password\"", "Autumn2025");
        on.Type("Confirm Password", "Autumn2025");
        Assert.Contains(Translations.PasswordChanged, on.Tap("[Set Password]"));
        on.Do("1");
        Assert.Contains("LoginPage", on.Screen);
        var login = Model<LoginPageViewModel>(on);
        // After the reset the login page has the email and the new password filled in.
        Assert.Equal(("parent@example.com", "Autumn2025"), (login.email, login.password));
    }

    [Fact]
    public async Task EachPageBeforeLoginHasItsOwnHelpAndTheGeneralTopics()
    {
        await using var on = await OnPhone.Start();
        // Opens help on the current page, expects its own topic plus both general headings, and
        // closes it so the next step acts on the page again.
        void HelpSays(string topic)
        {
            on.Tap("[Help]");
            Assert.Contains(topic, on.Screen);
            Assert.Contains(Translations.HelpGeneral1Heading, on.Screen);
            Assert.Contains(Translations.HelpGeneral2Heading, on.Screen);
            on.Tap("[Close]");
        }

        on.ToQuickCode();
        HelpSays(Translations.HelpQuick1Heading);
        on.Pick("picker", "Northbrook DSB");
        on.Tap("[Next]");
        on.Do("I Agree");
        HelpSays(Translations.HelpLogin1Heading);
        on.Tap("[Create an account]");
        HelpSays(Translations.HelpCreate1Heading);
        on.Tap("[Cancel]");
        // Cancel leaves account creation for the login page, and the email typed there goes with
        // the tap to the reset page.
        on.Type("Entry \"Email Address\"", "parent@example.com");
        on.Tap("Password Reset");
        HelpSays(Translations.HelpSend1Heading);
        // Sending the code moves on to the page for the code and the new password, which has its
        // own help topic.
        on.Tap("[Send Verification Code]");
        on.Do("1");
        HelpSays(Translations.HelpReset1Heading);

        // Help also offers feedback, which opens the feedback page.
        on.Tap("[Help]");
        on.Tap("[Send Feedback]");
        Assert.Contains("FeedbackPage", on.Screen);
    }

    [Fact]
    public async Task FeedbackBeforeLoginReachesTheCentralApi()
    {
        await using var on = await OnPhone.Start();
        on.ToQuickCode();
        on.Tap("[Send Feedback]");
        on.Pick("picker", "Logging In");
        // Submit needs a category and some text; ticking the contact box then also requires a
        // valid email, and an address without a dotted domain keeps it disabled.
        Assert.Contains("[Submit] (disabled)", on.Screen);
        on.Type("Editor", "The list of boards took long to load.");
        Assert.DoesNotContain("[Submit] (disabled)", on.Screen);

        // The checkbox is toggled by the name Find gives it on the screen.
        on.Do($"toggle {on.Phone.Find("checkbox")}");
        Assert.Contains("[Submit] (disabled)", on.Screen);
        on.Type("Entry", "parent@example");
        Assert.Contains("[Submit] (disabled)", on.Screen);
        on.Type("Entry", "parent@example.com");

        Assert.Contains(Translations.FeedbackThanks, on.Tap("[Submit]"));
        on.Do("1");
        Assert.Contains("QuickCodePage", on.Screen);
        var sent = Assert.Single(on.Store.Feedback);
        Assert.Equal("parent@example.com", (string?)sent["Email"]);
        Assert.True((bool)sent["ContactAllowed"]!);
        Assert.Contains("The list of boards took long to load.", (string?)sent["Data"]);
        Assert.Contains("QuickCodePage", (string?)sent["Data"]);
    }
}

/// <summary>The access-code result, the password-rule checks and the email check that the jobs before login rest on.</summary>
public class BeforeLoginRules
{
    /// <summary>
    /// Runs one verification against the given API with a fresh HttpClient and returns the
    /// verifier's Result once TryVerify completes; ClientEndpointAPI is the only setting the
    /// TestApp is given.
    /// </summary>
    static async Task<AccessCodeVerificationResult> Verify(string code, string api)
    {
        var verifier = new AccessCodeVerifier(code, new TestApp { ClientEndpointAPI = api }, false, new HttpClient());
        await verifier.TryVerify();
        return verifier.Result;
    }

    [Fact]
    public async Task AccessCodeResultSaysWhyWhenNoClientCouldBeAsked()
    {
        // Nothing listens on port 1: a blank code is refused before any call, any other code fails to connect.
        var blank = await Verify(" - ", "http://127.0.0.1:1");
        // The result is not validated and carries the enter-a-code message.
        Assert.False(blank.AccessCodeValidated);
        Assert.Equal(Translations.PleaseEnterAnAccessCode, blank.AccessCodeError);

        var unreachable = await Verify("northbrook", "http://127.0.0.1:1");
        Assert.False(unreachable.AccessCodeValidated);
        Assert.Equal(Translations.AnErrorOccuredVerifyingAccessCode, unreachable.AccessCodeError);
        // A failed connection leaves the client endpoint URL null or empty; the ?? accepts both.
        Assert.Equal("", unreachable.ClientEndpoint.ClientEndpointUrl ?? "");
    }

    [Fact]
    public async Task VerifyingThatOutlastsTheWaitTimesOutAndAFasterFailureComesThrough()
    {
        using var silent = BeforeLoginTests.Silent();
        var verifier = new AccessCodeVerifier("northbrook", new TestApp { ClientEndpointAPI = BeforeLoginTests.UrlOf(silent) }, false, new HttpClient());
        // WaitOrTimeout throws TimeoutException once 300 ms pass with the verification still
        // waiting on the silent port.
        await Assert.ThrowsAsync<TimeoutException>(() => Ralriren.Apps.Shared.Utilities.Utilities.WaitOrTimeout(verifier.TryVerify(), 300));

        // An already faulted task passes its own exception through instead of a timeout.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Ralriren.Apps.Shared.Utilities.Utilities.WaitOrTimeout(Task.FromException(new InvalidOperationException()), 300));
    }

    [Fact]
    public void LetterRulesGoByCaseAndDigitsByAnyScript()
    {
        // As the asserts show, these rules ask for a lowercase letter and a digit and accept both
        // the nine- and the seven-character passwords below.
        var rules = new PasswordRequirements(6, false, true, true, false);

        // An accented capital counts as uppercase, so the all-capitals word lacks a lowercase
        // letter while the same word in small letters passes.
        Assert.Equal(Translations.PasswordsMustHaveLowercase, rules.PasswordMeetsRequirements("ÉCOLE2024"));
        Assert.Equal("", rules.PasswordMeetsRequirements("école2024"));
        // Letters without case count as neither upper nor lower case.
        Assert.Equal(Translations.PasswordsMustHaveLowercase, rules.PasswordMeetsRequirements("学校学校学校1"));
        // The last character is a digit from a non-Latin script and satisfies the digit rule.
        Assert.Equal("", rules.PasswordMeetsRequirements("school٣"));
    }

    [Theory]
    [InlineData("parent@example.com", true)]
    [InlineData("parent@example", false)]
    [InlineData(null, false)]
    public void EmailNeedsOneAtSignADottedDomainAndNoSpaces(string? email, bool valid)
    {
        // A missing email gives false rather than an exception, as the null case shows.
        Assert.Equal(valid, EmailUtil.IsValidEmail(email));
    }
}

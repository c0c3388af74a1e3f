using System.Reflection;
using BPInfoServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services;
using Ralriren.Apps.Shared.Services.BPInfo;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Xunit;

namespace Chipmunk.Tests;

/// <summary>
/// The service client and the account calls, against the server stand-in started in-process.
/// </summary>
public class BPInfoClientTests : IClassFixture<BPInfoClientTests.Server>
{
    public class Server : IAsyncLifetime
    {
        public WebApplication App = null!;
        public string Url = "";
        public Task InitializeAsync() => Start();

        async Task Start()
        {
            MemorySecureStorage.InstallIfMissing();
            App = await StandInServer.StartAsync("http://127.0.0.1:0");
            Url = App.Urls.First();
        }

        public Task DisposeAsync() => App.StopAsync();
    }

    /// <summary>The app's identity with a login slot of its own, so tests don't share a saved login.</summary>
    class TestApp : Ralriren.Apps.Shared.IAppInfo
    {
        public string ServiceName { get; } = "BPInfoClientTests-" + Guid.NewGuid();
        public Guid ApplicationGuid => Guid.Empty;
        public string ClientEndpointAPI { get; init; } = "";
        public string RestPath => "Rest";
    }

    readonly Server server;
    readonly HttpClient http = new();
    readonly TestApp app;

    public BPInfoClientTests(Server server)
    {
        this.server = server;
        app = new TestApp { ClientEndpointAPI = server.Url };
    }

    async Task<string> ClientUrl(string accessCode)
    {
        var verifier = new AccessCodeVerifier(accessCode, app, false, http);
        await verifier.TryVerify();
        Assert.True(verifier.Result.AccessCodeValidated, verifier.Result.AccessCodeError);
        return verifier.Result.ClientEndpoint.ClientEndpointUrl;
    }

    async Task<(BPInfoServiceClient Service, ChipmunkAuthentication Auth)> Northbrook()
    {
        string url = await ClientUrl("north-brook");
        var service = BPInfoServiceClient.GetForSpecificClient(http, app, url);
        return (service, new ChipmunkAuthentication(service, http, app, url));
    }

    async Task<string> NewAccount(ChipmunkAuthentication auth, string password = "Start1234")
    {
        string email = $"t{Guid.NewGuid():N}@example.com";
        Assert.True(await auth.CreateAccount(email, password, "en", false));
        return email;
    }

    [Fact]
    public async Task AccessCodesLeadToTheirClientOrSayWhyNot()
    {
        Assert.EndsWith("/clients/northbrook", await ClientUrl("northbrook"));

        var byClientCode = new AccessCodeVerifier("Northbrook DSB", app, true, http);
        await byClientCode.TryVerify();
        Assert.True(byClientCode.Result.AccessCodeValidated);

        var disabled = new AccessCodeVerifier("nbold", app, false, http);
        await disabled.TryVerify();
        Assert.False(disabled.Result.AccessCodeValidated);
        Assert.Equal(Translations.AccessCodeIsNotEnabled, disabled.Result.AccessCodeError);

        var unknown = new AccessCodeVerifier("nosuchcode", app, false, http);
        await unknown.TryVerify();
        Assert.Equal(Translations.InvalidAccessCode, unknown.Result.AccessCodeError);
        Assert.Contains("Northbrook DSB", await BPInfoServiceClient.GetForClientEndpointAPI(http, app).GetAllClientCodes(Guid.Empty));
    }

    [Fact]
    public async Task LoginSavesTheCredentialAndCallsUseItsToken()
    {
        var (service, auth) = await Northbrook();

        Assert.False(await auth.Login("parent@example.com", "wrong", "en"));
        Assert.Null(await CredentialStore.RetreiveAsync(app.ServiceName));

        Assert.True(await auth.Login("parent@example.com", "Parent#2024", "en"));
        Assert.Equal("parent@example.com", (await CredentialStore.RetreiveAsync(app.ServiceName))!.Username);
        Assert.True(OAuth2.TokenAge < TimeSpan.FromMinutes(1));

        var students = await service.GetStudents();
        Assert.Contains(students, s => s.FirstName == "Emma" && s.School == "Central High School");
        Assert.NotEqual(Guid.Empty, await service.GetSubscriberGuid(true));

        // Guid.Empty: one message for each of the account's students.
        Assert.True(await service.SaveChipmunkMessage(Guid.Empty, "empty", DateTime.Now, "No bus today"));
        Assert.Equal(students.Count, (await service.GetChipmunkMessages()).Count(m => m.Message == "No bus today"));
        Assert.True((int)await service.GetServiceInformation() >= 111100184);
        Assert.Equal(1, (await service.GetMinimumAppVersion()).Major);
    }

    [Fact]
    public async Task CallsWithoutAValidLoginThrowOauthException()
    {
        var (service, _) = await Northbrook();
        await Assert.ThrowsAsync<OauthException>(() => service.GetStudents());

        await CredentialStore.StoreAsync(app.ServiceName, new UserCredential("nobody@example.com", "Whatever1"));
        await Assert.ThrowsAsync<OauthException>(() => service.GetStudents());
    }

    [Fact]
    public async Task CreatedAccountCanLogInAndRulesComeBackAsServerText()
    {
        var (service, auth) = await Northbrook();
        string email = await NewAccount(auth);

        Assert.True(await auth.Login(email, "Start1234", "en"));
        Assert.Empty(await service.GetStudents());

        var weak = await Assert.ThrowsAnyAsync<Exception>(() => auth.CreateAccount("weak@example.com", "abc", "en", false));
        Assert.Contains("Passwords must be at least 8 characters", weak.Message);
        var taken = await Assert.ThrowsAnyAsync<Exception>(() => auth.CreateAccount(email, "Start1234", "en", false));
        Assert.Contains("already taken", taken.Message);
    }

    [Fact]
    public async Task VerificationCodeChangesThePassword()
    {
        var (_, auth) = await Northbrook();
        string email = await NewAccount(auth);

        var unknown = await Assert.ThrowsAnyAsync<Exception>(() => auth.SendVerificationCode("nobody@example.com", "en"));
        Assert.Contains("No subscribers found with the email", unknown.Message);

        Assert.True(await auth.SendVerificationCode(email, "en"));
        string code = server.App.Services.GetRequiredService<Store>().VerificationCodeFor("northbrook", email)!;
        string wrongCode = code == "000000" ? "111111" : "000000";

        var wrong = await Assert.ThrowsAnyAsync<Exception>(() => auth.ChangePassword(email, "Changed123", wrongCode, "en"));
        Assert.Contains("No token found matching verificationCode", wrong.Message);

        Assert.True(await auth.ChangePassword(email, "Changed123", code, "en"));
        Assert.False(await auth.Login(email, "Start1234", "en"));
        Assert.True(await auth.Login(email, "Changed123", "en"));
    }

    [Fact]
    public async Task AddedStudentIsListedWithAnEtaAndCanBeRemoved()
    {
        var (service, auth) = await Northbrook();
        string email = await NewAccount(auth);
        Assert.True(await auth.Login(email, "Start1234", "en"));

        // Northbrook identifies a student by number, birth date, school and street number.
        Assert.Equal(AddStudentResults.FailedToAddStudent, await service.AddStudent(studentID: "100890", district: "WHE", grade: Guid.Empty,
            homeResidence: 49, lastName: null, birthDate: new DateTime(2012, 6, 15), firstName: null));
        Assert.Equal(AddStudentResults.Success, await service.AddStudent(studentID: "100890", district: "WHE", grade: Guid.Empty,
            homeResidence: 48, lastName: null, birthDate: new DateTime(2012, 6, 15), firstName: null));
        Assert.Equal(AddStudentResults.StudentAlreadyAdded, await service.AddStudent(studentID: "100890", district: "WHE", grade: Guid.Empty,
            homeResidence: 48, lastName: null, birthDate: new DateTime(2012, 6, 15), firstName: null));

        SubscriberChild noah = Assert.Single(await service.GetStudents());
        Assert.Equal("Patel", noah.LastName);

        var etas = await service.GetSubscriberETAInformation2("en");
        StudentETA2 eta = Assert.Single(etas.studentETAs);
        Assert.Equal("48 Birch Hollow Way", eta.StopDescription);
        // The shuttle runs every 20 minutes: either on the road or about to start.
        Assert.Contains(eta.UnavailableReason, new[] { ETAUnavailableReason.Unknown, ETAUnavailableReason.TooFarFromBusStop, ETAUnavailableReason.OneHourUntilRunStart });
        Assert.Contains(etas.alerts, a => a.Type == AlertType.General);

        var info = await service.GetStudentInformation(noah.StudentGuid, "en");
        Assert.Equal("Grade 8", info.studentInfo.DisplayGrade);
        Assert.Contains(info.studentPickupStops, s => s.StopType == BusStopTypeEnum.SchoolDropoff);

        await service.RemoveStudent(noah.SubscriberChildGuid);
        Assert.Empty(await service.GetStudents());
    }

    [Fact]
    public async Task MissingUserSettingsAndRouteOnlyClientsAnswerWithTheTextsTheAppLooksFor()
    {
        var (service, auth) = await Northbrook();
        Assert.True(await auth.Login(await NewAccount(auth), "Start1234", "en"));
        var missing = await Assert.ThrowsAnyAsync<Exception>(() => service.GetChipmunkUserSettings());
        Assert.Contains("Get UserSettings failed. No user with guid", missing.Message);

        string lakeviewUrl = await ClientUrl("lakeview");
        var lakeview = BPInfoServiceClient.GetForSpecificClient(http, app, lakeviewUrl);
        Assert.True(await new ChipmunkAuthentication(lakeview, http, app, lakeviewUrl).Login("parent@example.com", "Lakeview#2024", "en"));
        var incompatible = await Assert.ThrowsAnyAsync<Exception>(() => lakeview.GetSubscriberETAInformation2("en"));
        Assert.Contains("No HTTP resource was found that matches the request URI", incompatible.Message);
        Assert.Single((await lakeview.GetSubscriberETAInformation("en")).studentETAs);
    }
}

/// <summary>
/// SecureStorage for tests when no phone stand-in has installed one (plain net10.0 has none).
/// </summary>
class MemorySecureStorage : ISecureStorage
{
    readonly Dictionary<string, string> values = new();

    public static void InstallIfMissing()
    {
        try
        {
            SecureStorage.Default.GetAsync("probe").GetAwaiter().GetResult();
        }
        catch (Exception)
        {
            typeof(SecureStorage).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
                .Invoke(null, new object[] { new MemorySecureStorage() });
        }
    }

    public Task<string?> GetAsync(string key)
    {
        lock (values)
            return Task.FromResult(values.TryGetValue(key, out var v) ? v : null);
    }

    public Task SetAsync(string key, string value)
    {
        lock (values)
            values[key] = value;
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        lock (values)
            return values.Remove(key);
    }

    public void RemoveAll()
    {
        lock (values)
            values.Clear();
    }
}

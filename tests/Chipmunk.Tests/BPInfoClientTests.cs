using System.Reflection;
using BPInfoServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.Storage;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services;
using Ralriren.Apps.Shared.Services.BPInfo;
using Xunit;

namespace Chipmunk.Tests;

/// <summary>
/// Error paths of the service client that no phone test reaches, against the server stand-in started in-process.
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

    readonly HttpClient http = new();
    readonly TestApp app;

    public BPInfoClientTests(Server server)
    {
        app = new TestApp { ClientEndpointAPI = server.Url };
    }

    [Fact]
    public async Task DisabledAccessCodeIsRefusedWithItsOwnText()
    {
        var disabled = new AccessCodeVerifier("nbold", app, false, http);
        await disabled.TryVerify();
        Assert.False(disabled.Result.AccessCodeValidated);
        Assert.Equal(Translations.AccessCodeIsNotEnabled, disabled.Result.AccessCodeError);
    }

    [Fact]
    public async Task CallsWithoutAValidLoginThrowOauthException()
    {
        var verifier = new AccessCodeVerifier("northbrook", app, false, http);
        await verifier.TryVerify();
        var service = BPInfoServiceClient.GetForSpecificClient(http, app, verifier.Result.ClientEndpoint.ClientEndpointUrl);
        await Assert.ThrowsAsync<OauthException>(() => service.GetStudents());

        await CredentialStore.StoreAsync(app.ServiceName, new UserCredential("nobody@example.com", "Whatever1"));
        await Assert.ThrowsAsync<OauthException>(() => service.GetStudents());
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

using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services;
using Ralriren.Apps.Shared.Services.BPInfo;
using Xunit;

namespace Chipmunk.Tests;

/// <summary>
/// Error paths of the service client that no phone test reaches, against the server stand-in.
/// </summary>
public class BPInfoClientTests
{
    readonly HttpClient http = new();

    [Fact]
    public async Task DisabledAccessCodeIsRefusedWithItsOwnText()
    {
        await using var on = await OnPhone.Start();
        var disabled = new AccessCodeVerifier("nbold", new TestApp { ClientEndpointAPI = on.Url }, false, http);
        await disabled.TryVerify();
        Assert.False(disabled.Result.AccessCodeValidated);
        Assert.Equal(Translations.AccessCodeIsNotEnabled, disabled.Result.AccessCodeError);
    }

    [Fact]
    public async Task CallsWithoutAValidLoginThrowOauthException()
    {
        await using var on = await OnPhone.Start();
        var app = new TestApp { ClientEndpointAPI = on.Url };
        var verifier = new AccessCodeVerifier("northbrook", app, false, http);
        await verifier.TryVerify();
        var service = BPInfoServiceClient.GetForSpecificClient(http, app, verifier.Result.ClientEndpoint.ClientEndpointUrl);
        await Assert.ThrowsAsync<OauthException>(() => service.GetStudents());

        await CredentialStore.StoreAsync(app.ServiceName, new UserCredential("nobody@example.com", "Whatever1"));
        await Assert.ThrowsAsync<OauthException>(() => service.GetStudents());
    }
}

/// <summary>The app's identity with a login slot of its own, so a test's saved login is not the app's.</summary>
internal class TestApp : Ralriren.Apps.Shared.IAppInfo
{
    public string ServiceName { get; } = "Chipmunk.Tests-" + Guid.NewGuid();
    public Guid ApplicationGuid => Guid.Empty;
    public string ClientEndpointAPI { get; init; } = "";
    public string RestPath => "Rest";
}

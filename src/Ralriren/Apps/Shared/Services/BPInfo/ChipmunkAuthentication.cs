using System.Web;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Web;

namespace Ralriren.Apps.Shared.Services.BPInfo;

/// <summary>
/// The account on one client's server: creating it, logging in, resetting the password and
/// deleting it. Server error text reaches Exception.Message, where the pages look for it.
/// </summary>
public class ChipmunkAuthentication
{
    readonly BPInfoServiceClient service;
    readonly HttpClient http;
    readonly IAppInfo appInfo;

    public ChipmunkAuthentication(BPInfoServiceClient service, HttpClient http, IAppInfo appInfo, string clientUrl)
    {
        this.service = service;
        this.http = http;
        this.appInfo = appInfo;
    }

    /// <summary>
    /// Gets a token with the email and password and, on success, saves them as the login (the
    /// password URL encoded). False when the server refuses them.
    /// </summary>
    public async Task<bool> Login(string email, string password, string lang)
    {
        try
        {
            await service.RequestToken(email, password);
        }
        catch (OauthException)
        {
            return false;
        }

        await CredentialStore.StoreAsync(appInfo.ServiceName, new UserCredential(email, HttpUtility.UrlEncode(password)));
        return true;
    }

    /// <summary>
    /// Creates the account; with login set, also logs in with it.
    /// </summary>
    public async Task<bool> CreateAccount(string email, string password, string lang, bool login)
    {
        bool created = await WebRequestor.PostAsync<bool>(http, service.Url("Account"), new Dictionary<string, string>
        {
            ["email"] = email,
            ["password"] = password,
            ["lang"] = lang ?? ""
        }, CancellationToken.None);

        return created && (!login || await Login(email, password, lang));
    }

    /// <summary>
    /// Has the server send a verification code to the email, for ChangePassword.
    /// </summary>
    public async Task<bool> SendVerificationCode(string email, string lang)
    {
        return await WebRequestor.PostAsync<bool>(http, service.Url("Account/VerificationCode"), new Dictionary<string, string>
        {
            ["email"] = email,
            ["lang"] = lang ?? ""
        }, CancellationToken.None);
    }

    public async Task<bool> ChangePassword(string email, string newPassword, string verificationCode, string lang)
    {
        bool changed = await WebRequestor.PostAsync<bool>(http, service.Url("Account/Password"), new Dictionary<string, string>
        {
            ["email"] = email,
            ["password"] = newPassword,
            ["verificationCode"] = verificationCode,
            ["lang"] = lang ?? ""
        }, CancellationToken.None);

        // The server drops the account's tokens with the old password.
        service.ForgetToken();
        return changed;
    }

    /// <summary>
    /// Deletes the logged-in account on the server. The token is kept: the caller then deletes the
    /// account's user settings with it.
    /// </summary>
    public async Task DeleteAccount(string lang)
    {
        await WebRequestor.DeleteAsync(http, service.Url("Account?lang=" + BPInfoServiceClient.Query(lang)), CancellationToken.None, await service.Bearer());
    }
}

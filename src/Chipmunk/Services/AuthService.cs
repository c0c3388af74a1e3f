using Chipmunk.Utilities;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Storage;
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Services;

/// <summary>
/// Azure AD sign-in through the platform's web authenticator, returning to App.CallbackScheme. The
/// access token is kept in SecureStorage as "AccessToken" for the service's SSO token login, with
/// the login method, client ID and tenant ID that startup needs to sign in again silently.
/// </summary>
public class AuthService
{
    /// <summary>
    /// Base address of the Azure AD authority.
    /// </summary>
    private const string Authority = "https://login.microsoftonline.com";

    private readonly string clientId;
    private readonly string tenantId;

    public AuthService(string clientId, string tenantId)
    {
        this.clientId = clientId;
        // Without a tenant ID any organisation's accounts may sign in.
        this.tenantId = string.IsNullOrEmpty(tenantId) ? "common" : tenantId;
    }

    /// <summary>
    /// Asks the user to sign in. True when a token was received and stored.
    /// </summary>
    public async Task<bool> SignInAsync()
    {
        return await Authenticate("select_account");
    }

    /// <summary>
    /// Signs in without asking the user: the stored token while it is still valid, else a new one
    /// if the authority still knows the user.
    /// </summary>
    public async Task<bool> SignInSilentAsync()
    {
        try
        {
            string token = await SecureStorage.Default.GetAsync("AccessToken");
            string expires = await SecureStorage.Default.GetAsync("AccessTokenExpires");
            if (!string.IsNullOrEmpty(token) && DateTimeOffset.TryParse(expires, out DateTimeOffset expiry) && expiry > DateTimeOffset.Now)
                return true;
        }
        catch (Exception ex)
        {
            Util.LogError("AuthService.SignInSilentAsync", ex);
        }
        return await Authenticate("none");
    }

    private async Task<bool> Authenticate(string prompt)
    {
        try
        {
            var authorizeUrl = new Uri($"{Authority}/{Uri.EscapeDataString(tenantId)}/oauth2/v2.0/authorize" +
                $"?client_id={Uri.EscapeDataString(clientId)}" +
                "&response_type=token" +
                $"&redirect_uri={Uri.EscapeDataString(App.CallbackScheme)}" +
                $"&scope={Uri.EscapeDataString("openid profile")}" +
                $"&prompt={prompt}");

            WebAuthenticatorResult result = await WebAuthenticator.Default.AuthenticateAsync(authorizeUrl, new Uri(App.CallbackScheme));
            if (string.IsNullOrEmpty(result?.AccessToken))
            {
                Logger.Warn("AuthService: no access token returned " + (result?.Get("error") ?? ""));
                return false;
            }

            await SecureStorage.Default.SetAsync("AccessToken", result.AccessToken);
            await SecureStorage.Default.SetAsync("AccessTokenExpires", (result.ExpiresIn ?? DateTimeOffset.Now.AddHours(1)).ToString("o"));
            await SecureStorage.Default.SetAsync("LoginMethod", "AzureADSSO");
            await SecureStorage.Default.SetAsync("AzureSSOClientID", clientId);
            await SecureStorage.Default.SetAsync("AzureSSOTenantID", tenantId);
            return true;
        }
        catch (TaskCanceledException)
        {
            Logger.Info("AuthService: sign-in cancelled");
            return false;
        }
        catch (Exception ex)
        {
            Util.LogError("AuthService.Authenticate", ex);
            return false;
        }
    }
}

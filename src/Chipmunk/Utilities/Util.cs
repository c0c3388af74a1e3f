using Chipmunk.Models;
using Chipmunk.Views;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using System.Web;

namespace Chipmunk.Utilities;

/// <summary>
/// The app's shared checks (internet, saved login, client server, app version) and its error
/// logging and help launching.
/// </summary>
public static class Util
{
    public static void LogError(Exception ex)
    {
        Logger.Error(ex);
    }

    public static void LogError(string message, Exception ex)
    {
        Logger.Error(message, ex);
    }

    public static async Task LaunchHelp(string page)
    {
        try
        {
            await UIUtil.LaunchPage(new HelpPage(page, Translations.HelpGeneral1Body), false);
        }
        catch (Exception ex)
        {
            LogError("LaunchHelp", ex);
        }
    }

    public static async Task<bool> HasInternet()
    {
        return await MAUIUtilities.HasInternet();
    }

    /// <summary>
    /// A saved login is a stored credential together with the client it belongs to. Demo mode
    /// needs none.
    /// </summary>
    public static async Task<bool> HasSavedLogin()
    {
        if (XamSettings.DemoMode)
            return true;

        try
        {
            UserCredential? credential = await CredentialStore.RetreiveAsync(Constants.Get.ServiceName);
            return credential != null && credential.IsValid() && XamSettings.HasClientInfo;
        }
        catch (Exception ex)
        {
            LogError("HasSavedLogin", ex);
            return false;
        }
    }

    /// <summary>
    /// Logs in again with the saved credential on the client's server. The stored password is URL
    /// encoded, as the login page reads it.
    /// </summary>
    public static async Task<bool> TestSavedLogin()
    {
        if (XamSettings.DemoMode)
            return true;

        try
        {
            UserCredential? credential = await CredentialStore.RetreiveAsync(Constants.Get.ServiceName);
            if (credential == null || !credential.IsValid() || !XamSettings.HasClientInfo)
                return false;

            return await App.Authentication.Login(credential.Username, HttpUtility.UrlDecode(credential.Password), Translator.GetDefaultLanguageId());
        }
        catch (Exception ex)
        {
            LogError("TestSavedLogin", ex);
            return false;
        }
    }

    /// <summary>
    /// True when the client's server answers within the timeout (no limit when null); its version
    /// is kept in ClientEndpointVersion.
    /// </summary>
    public static async Task<bool> TestEndpoint(TimeSpan? timeout = null)
    {
        if (XamSettings.DemoMode)
            return true;
        if (!XamSettings.HasClientInfo)
            return false;

        try
        {
            Task<ServiceInformation> request = App.BPInfoService.GetServiceInformation();
            ServiceInformation info = timeout == null ? await request : await request.WaitAsync(timeout.Value);
            XamSettings.ClientEndpointVersion.Set((int)info);
            return true;
        }
        catch (Exception ex)
        {
            LogError("TestEndpoint", ex);
            return false;
        }
    }

    /// <summary>
    /// False, after telling the user to update, when this app's version is below the minimum the
    /// client's server accepts. When either version can't be read the app is let through.
    /// </summary>
    public static async Task<bool> TestMinimumVersion(TimeSpan? timeout = null)
    {
        if (XamSettings.DemoMode)
            return true;

        try
        {
            AppVersion current = AppVersion.GetCurrentAppVersion();
            if (current.IsError)
                return true;

            Task<AppVersion> request = App.BPInfoService.GetMinimumAppVersion();
            AppVersion minimum = timeout == null ? await request : await request.WaitAsync(timeout.Value);
            if (minimum != null && current < minimum)
            {
                Logger.Info($"App version {current.DisplayString} is below the minimum {minimum.Major}.{minimum.Minor}.{minimum.Build}");
                await UIUtil.InfoPrompt(Translations.UpdateRequired, Translations.AppUpdateRequired, Translations.Ok);
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            LogError("TestMinimumVersion", ex);
            return true;
        }
    }

    /// <summary>
    /// Counts down one step each time a stop is found serviced; at zero the rating prompt is due
    /// and the countdown starts again from AppRatingIterationCounter.
    /// </summary>
    public static bool IsAppRatingShown()
    {
        if (!XamSettings.AppRatingModalEnabled.Value)
            return false;

        int countdown = XamSettings.AppRatingCountdown.Value - 1;
        if (countdown > 0)
        {
            XamSettings.AppRatingCountdown.Set(countdown);
            return false;
        }

        XamSettings.AppRatingCountdown.Set(XamSettings.AppRatingIterationCounter.Value);
        return true;
    }
}

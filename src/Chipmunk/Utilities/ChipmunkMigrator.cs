using Chipmunk.Models;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Services;
using Ralriren.Apps.Shared.Services.BPInfo;

namespace Chipmunk.Utilities;

/// <summary>
/// Moves the app's stored state from one client to another, and from one ETA method to the other.
/// </summary>
public static class ChipmunkMigrator
{
    /// <summary>
    /// Checks that the chosen client's server answers and, when it differs from the saved client,
    /// signs this device out of the old one and makes the new one current. On false the reason is
    /// in result.AccessCodeError and the previous client is left as it was. Demo codes need no
    /// server.
    /// </summary>
    public static async Task<bool> CheckIfChangingClients(AccessCodeVerificationResult result)
    {
        if (XamSettings.DemoMode)
        {
            // The demo makes up its own tracker settings: the old client's don't belong to it.
            App.trackerSettings = null;
            return true;
        }

        if (result == null || !result.AccessCodeValidated)
            return false;

        string newUrl = result.ClientEndpoint.ClientEndpointUrl;
        try
        {
            await BPInfoServiceClient.GetForSpecificClient(App.HttpClient, Constants.Get, newUrl).GetServiceInformation();
        }
        catch (Exception ex)
        {
            Util.LogError("CheckIfChangingClients", ex);
            result.AccessCodeError = Translations.WebsiteUnreachable;
            return false;
        }

        if (newUrl == (string)XamSettings.ClientEndpointURL)
            return true;

        Logger.Info($"Changing client from {(string)XamSettings.ClientEndpointURL} to {newUrl}");
        try
        {
            // The old server stops sending this device radius notifications.
            if (XamSettings.HasClientInfo && XamSettings.UsesNewETAs.Value && App.trackerSettings?.data != null)
                await App.trackerSettings.Logout(OneSignalUtilities.GetSubscriptionID());
            await OneSignalUtilities.UnsubscribeFromDistrictGeneralNotices();
        }
        catch (Exception ex)
        {
            Util.LogError("CheckIfChangingClients sign out of old client", ex);
        }

        // The subscriber, district and tracker settings belong to the old client.
        App.trackerSettings = null;
        XamSettings.SubscriberGuid.Set(Guid.Empty);
        XamSettings.District.Set("");
        XamSettings.ClientEndpointVersion.Set(0);
        XamSettings.SignedIn.Set(false);
        XamSettings.ClientEndpointURL.Set(newUrl);
        return true;
    }

    /// <summary>
    /// Switches to the other ETA method after the server reported the current one incompatible:
    /// etaRetrieved true means route ETAs were in use and radius ETAs take over, false the reverse.
    /// </summary>
    public static async Task MigrateEtaModes(bool etaRetrieved)
    {
        try
        {
            if (etaRetrieved)
            {
                Logger.Info("Migrating from route ETAs to radius ETAs");
                XamSettings.UsesNewETAs.Set(true);
            }
            else
            {
                Logger.Info("Migrating from radius ETAs to route ETAs");
                if (App.trackerSettings?.data != null)
                    await App.trackerSettings.Logout(OneSignalUtilities.GetSubscriptionID());
                XamSettings.UsesNewETAs.Set(false);
            }
            await XamSettings.UpdateAnalyticsSettings();
        }
        catch (Exception ex)
        {
            Util.LogError("MigrateEtaModes", ex);
        }
    }
}

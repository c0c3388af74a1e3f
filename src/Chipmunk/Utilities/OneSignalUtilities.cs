using Chipmunk.Models;
using OneSignalSDK.DotNet;
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Utilities;

/// <summary>
/// This device's push subscription and the OneSignal tags that choose which notifications it gets.
/// </summary>
public static class OneSignalUtilities
{
    /// <summary>
    /// Null when OneSignal has no subscription for this device yet.
    /// </summary>
    public static Guid? GetSubscriptionID()
    {
        try
        {
            if (Guid.TryParse(OneSignal.User.PushSubscription.Id, out Guid id))
                return id;
        }
        catch (Exception ex)
        {
            Util.LogError("GetSubscriptionID", ex);
        }
        return null;
    }

    /// <summary>
    /// Tags the device with the client's district, so the district's general notices reach it.
    /// </summary>
    public static async Task SubscribeToDistrict()
    {
        string? district = await XamSettings.GetDistrict();
        if (string.IsNullOrEmpty(district))
        {
            Logger.Warn("SubscribeToDistrict: no district");
            return;
        }
        OneSignalSendTag(Constants.OneSignalTag_DistrictID, district);
    }

    public static async Task UnsubscribeFromDistrictGeneralNotices()
    {
        try
        {
            OneSignal.User.RemoveTag(Constants.OneSignalTag_DistrictID);
        }
        catch (Exception ex)
        {
            Util.LogError("UnsubscribeFromDistrictGeneralNotices", ex);
        }
    }

    public static void OneSignalSendTag(string key, string value)
    {
        try
        {
            OneSignal.User.AddTag(key, value);
        }
        catch (Exception ex)
        {
            Util.LogError("OneSignalSendTag " + key, ex);
        }
    }

    /// <summary>
    /// The tags set on this device, or null when they can't be read.
    /// </summary>
    public static async Task<Dictionary<string, object>> OneSignalGetTags()
    {
        try
        {
            return OneSignal.User.GetTags()?.ToDictionary(tag => tag.Key, tag => (object)tag.Value);
        }
        catch (Exception ex)
        {
            Util.LogError("OneSignalGetTags", ex);
            return null;
        }
    }
}

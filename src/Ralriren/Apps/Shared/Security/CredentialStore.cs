using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace Ralriren.Apps.Shared.Security;

/// <summary>
/// Keeps one saved login per service name in the phone's secure storage.
/// </summary>
public static class CredentialStore
{
    /// <summary>
    /// The login saved for the service, or null when there is none.
    /// </summary>
    public static async Task<UserCredential?> RetreiveAsync(string serviceName)
    {
        string json = await SecureStorage.Default.GetAsync(serviceName);
        if (string.IsNullOrEmpty(json))
            return null;
        return JsonConvert.DeserializeObject<UserCredential>(json);
    }

    public static async Task StoreAsync(string serviceName, UserCredential credential)
    {
        await SecureStorage.Default.SetAsync(serviceName, JsonConvert.SerializeObject(credential));
    }

    public static Task DeleteAsync(string serviceName)
    {
        SecureStorage.Default.Remove(serviceName);
        return Task.CompletedTask;
    }
}

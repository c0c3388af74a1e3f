using Microsoft.Maui.Networking;

namespace Ralriren.Apps.Shared.Services;

/// <summary>
/// Network checks through the platform's connectivity service.
/// </summary>
public static class MAUINetworkServices
{
    /// <summary>
    /// True when the platform reports a network that reaches the internet.
    /// </summary>
    public static Task<bool> HasInternetAccessAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromResult(Connectivity.Current.NetworkAccess == NetworkAccess.Internet);
    }
}

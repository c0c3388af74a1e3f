/*
 * Checks internet reachability in two steps, first the platform's connectivity state and then,
 * only when that reports Internet, a probe through MAUINetworkServices. It also hides the soft
 * keyboard for every Entry under a visual-tree root.
 */
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Networking;
using Ralriren.Apps.Shared.Services;

namespace Ralriren.Apps.Shared.Utilities;

public static class MAUIUtilities
{
    /// <summary>
    /// Attempts to loop remote host
    /// </summary>
    /// <returns>Boolean</returns>
    public static async Task<bool> HasInternet(CancellationToken cancellationToken)
    {
        if(Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            return false;
        }
        return await MAUINetworkServices.HasInternetAccessAsync(cancellationToken);
    }

    public static async Task<bool> HasInternet()
    {
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            return false;
        }
        return await MAUINetworkServices.HasInternetAccessAsync();
    }

    public static void ForceCollapseKeyboard(IVisualTreeElement rootView)
    {
        rootView
        .GetVisualTreeDescendants()
        .Where(x => x is Entry)
        .ToList()
        .ForEach(x => (x as Entry)!.HideKeyboardAsync(CancellationToken.None));
    }
}

using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;

namespace Ralriren.Apps.Shared.Services;

/// <summary>
/// The outcome of an access code lookup. A new result is not validated and holds an empty
/// ClientEndpoint.
/// </summary>
public class AccessCodeVerificationResult
{
    public bool AccessCodeValidated { get; internal set; }
    public string AccessCodeError { get; set; } = "";
    public ClientEndpoint ClientEndpoint { get; internal set; } = new ClientEndpoint();

    /// <summary>
    /// The result when the server did not answer in time.
    /// </summary>
    public static AccessCodeVerificationResult TimeoutResult =>
        new AccessCodeVerificationResult { AccessCodeError = Translations.ServerUnavailableTryAgain };
}

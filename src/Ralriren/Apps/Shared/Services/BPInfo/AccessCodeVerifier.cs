/*
 * Looks up a typed access code or a chosen client code on the central API and turns every outcome,
 * including failures, into an AccessCodeVerificationResult held in Result. Callers construct a
 * verifier, await TryVerify, then read Result. Errors become translated messages instead of
 * exceptions.
 */
using Ralriren.Apps.Shared.Extensions;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Services.BPInfo;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Web;

namespace Ralriren.Apps.Shared.Services;

/// <summary>
/// Looks up, on the central API, the client that a typed access code or a chosen client code
/// stands for. TryVerify never throws; the outcome is in Result.
/// </summary>
public class AccessCodeVerifier
{
    readonly string code;
    readonly IAppInfo appInfo;
    readonly bool isClientCode;
    readonly HttpClient http;

    /// <summary>
    /// Until TryVerify finishes, this is a new result: not validated, with an empty error and an
    /// empty endpoint.
    /// </summary>
    public AccessCodeVerificationResult Result { get; private set; } = new AccessCodeVerificationResult();

    public AccessCodeVerifier(string code, IAppInfo appInfo, bool isClientCode, HttpClient http)
    {
        this.code = code;
        this.appInfo = appInfo;
        this.isClientCode = isClientCode;
        this.http = http;
    }

    public async Task TryVerify()
    {
        var result = new AccessCodeVerificationResult();
        // Client codes come from the server's list as they are; typed codes lose spaces and dashes.
        string sCode = isClientCode ? (code ?? "").Trim() : AccessCodeExtensions.SanitizeAccessCode(code);

        // A code that is empty after cleaning gets a prompt, and no request is sent.
        if (sCode == "")
        {
            result.AccessCodeError = Translations.PleaseEnterAnAccessCode;
            Result = result;
            return;
        }

        try
        {
            ClientEndpoint endpoint = await BPInfoServiceClient.GetForClientEndpointAPI(http, appInfo).GetClientEndpoint(sCode, isClientCode);
            // A null reply becomes an empty endpoint, so a code counts as valid only when the
            // server returns a non-empty ClientEndpointUrl.
            result.ClientEndpoint = endpoint ?? new ClientEndpoint();
            result.AccessCodeValidated = !string.IsNullOrEmpty(result.ClientEndpoint.ClientEndpointUrl);
            result.AccessCodeError = result.AccessCodeValidated ? Translations.AccessCodeIsValid : Translations.InvalidAccessCode;
        }
        catch (BadRequestException ex) when (ex.Error.Contains("not enabled"))
        {
            // Other bad requests fall through to the handlers below.
            result.AccessCodeError = Translations.AccessCodeIsNotEnabled;
        }
        catch (RequestTimeoutException)
        {
            // Replaces the whole result, so any endpoint set earlier is dropped.
            result = AccessCodeVerificationResult.TimeoutResult;
        }
        catch (Exception ex) when (ex.Message.Contains("was not found"))
        {
            // Reported as an invalid code and not logged.
            result.AccessCodeError = Translations.InvalidAccessCode;
        }
        catch (Exception ex)
        {
            // Only failures that no earlier handler matched are logged.
            Logger.Error("AccessCodeVerifier.TryVerify", ex);
            result.AccessCodeError = Translations.AnErrorOccuredVerifyingAccessCode;
        }

        Result = result;
    }
}

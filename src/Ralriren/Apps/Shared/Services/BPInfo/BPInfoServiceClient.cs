using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Web;
using Newtonsoft.Json;
using Ralriren.Apps.Shared.Extensions;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Services.BPInfo.Responses;
using Ralriren.Apps.Shared.Web;

namespace Ralriren.Apps.Shared.Services.BPInfo;

/// <summary>
/// Calls either the central API (client codes, access codes, feedback) or one client's API
/// ({clientUrl}/{RestPath}). Calls that need the user get a bearer token with the saved credential.
/// </summary>
public class BPInfoServiceClient
{
    /// <summary>
    /// Tokens by client URL. A new client is built for every call, so they are kept here.
    /// </summary>
    static readonly ConcurrentDictionary<string, (string Username, string Token, DateTime ExpiresUtc)> Tokens = new();
    static readonly ConcurrentDictionary<string, Guid> SubscriberGuids = new();

    readonly HttpClient http;
    readonly IAppInfo appInfo;
    readonly string clientUrl;
    readonly string baseUrl;

    BPInfoServiceClient(HttpClient http, IAppInfo appInfo, string clientUrl, string baseUrl)
    {
        this.http = http;
        this.appInfo = appInfo;
        this.clientUrl = clientUrl ?? "";
        this.baseUrl = baseUrl;
    }

    public static BPInfoServiceClient GetForClientEndpointAPI(HttpClient http, IAppInfo appInfo)
    {
        return new BPInfoServiceClient(http, appInfo, appInfo.ClientEndpointAPI, (appInfo.ClientEndpointAPI ?? "").AppendUriSubPath("api"));
    }

    public static BPInfoServiceClient GetForSpecificClient(HttpClient http, IAppInfo appInfo, string clientUrl)
    {
        return new BPInfoServiceClient(http, appInfo, clientUrl, (clientUrl ?? "").AppendUriSubPath(appInfo.RestPath));
    }

    public static string GetClientLogoURI(string clientUrl, string restPath, bool ofVert)
    {
        return (clientUrl ?? "").AppendUriSubPath(restPath) + "/ClientLogo?vertical=" + (ofVert ? "true" : "false");
    }

    internal string Url(string path) => baseUrl + "/" + path;

    internal static string Query(string value) => Uri.EscapeDataString(value ?? "");

    #region tokens

    /// <summary>
    /// Gets a token with a user name and password (password grant) and keeps it for this client.
    /// Throws OauthException when the server refuses the credential.
    /// </summary>
    internal async Task<string> RequestToken(string username, string password)
    {
        try
        {
            var reply = await WebRequestor.PostAsync<Dictionary<string, object>>(http, Url("Token"), new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["username"] = username,
                ["password"] = password
            }, CancellationToken.None);

            string token = reply!["access_token"].ToString()!;
            Tokens[clientUrl] = (username, token, DateTime.UtcNow.AddSeconds(Convert.ToDouble(reply["expires_in"])));
            OAuth2.TokenObtainedUtc = DateTime.UtcNow;
            return token;
        }
        catch (BadRequestException ex) when (ex.Error.Contains("invalid_grant"))
        {
            ForgetToken();
            throw new OauthException("The user name or password is incorrect.", ex);
        }
    }

    internal void ForgetToken()
    {
        Tokens.TryRemove(clientUrl, out _);
    }

    /// <summary>
    /// The kept token while it is valid for the saved user, else a new one from the saved credential
    /// (stored URL encoded, as the login page reads it).
    /// </summary>
    async Task<string> Token()
    {
        UserCredential? credential = await CredentialStore.RetreiveAsync(appInfo.ServiceName);
        if (credential == null || !credential.IsValid())
            throw new OauthException("No saved login.");

        if (Tokens.TryGetValue(clientUrl, out var kept) && kept.Username == credential.Username && kept.ExpiresUtc > DateTime.UtcNow.AddMinutes(1))
            return kept.Token;

        return await RequestToken(credential.Username, HttpUtility.UrlDecode(credential.Password));
    }

    static Action<HttpClient> Bearer(string token) => client =>
    {
        if (client.DefaultRequestHeaders.Authorization?.Parameter != token)
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
    };

    /// <summary>
    /// Sets the saved user's bearer token on the request's client.
    /// </summary>
    internal async Task<Action<HttpClient>> Bearer() => Bearer(await Token());

    async Task<T> GetAuthorized<T>(string path) =>
        await WebRequestor.GetAsync<T>(http, Url(path), CancellationToken.None, await Bearer());

    Task<T> Get<T>(string path) => WebRequestor.GetAsync<T>(http, Url(path), CancellationToken.None);

    #endregion

    #region central API

    public Task<List<string>> GetAllClientCodes(Guid appGuid)
    {
        return Get<List<string>>("ClientCodes?applicationGuid=" + appGuid);
    }

    /// <summary>
    /// The client an access code (or a client code from GetAllClientCodes) stands for.
    /// </summary>
    public Task<ClientEndpoint> GetClientEndpoint(string code, bool isClientCode)
    {
        return Get<ClientEndpoint>("AccessCodes/" + Query(code) + "?applicationGuid=" + appInfo.ApplicationGuid + "&isClientCode=" + (isClientCode ? "true" : "false"));
    }

    public Task SubmitFeedback(FeedbackFormSubmission submission)
    {
        return WebRequestor.PostAsync(http, Url("Feedback"), JsonConvert.SerializeObject(submission), CancellationToken.None);
    }

    public Task SubmitRating(RatingSubmission submission)
    {
        return WebRequestor.PostAsync(http, Url("Rating"), JsonConvert.SerializeObject(submission), CancellationToken.None);
    }

    #endregion

    #region client

    public Task<ServiceInformation> GetServiceInformation() => Get<ServiceInformation>("ServiceInformation");

    public Task<AppVersion> GetMinimumAppVersion() => Get<AppVersion>("MinimumAppVersion");

    public Task<string> GetDistrictId() => Get<string>("DistrictId");

    public Task<ChipmunkSettings> GetChipmunkSettings() => Get<ChipmunkSettings>("ChipmunkSettings");

    public Task<ChipmunkLoginSettings> GetChipmunkLoginSettings() => Get<ChipmunkLoginSettings>("ChipmunkLoginSettings");

    public Task<string> GetClientDisclaimer(string lang) => Get<string>("Disclaimer?lang=" + Query(lang));

    public Task<PasswordRequirements> GetPasswordRequirements() => Get<PasswordRequirements>("PasswordRequirements");

    /// <summary>
    /// The saved user's subscriber; without refresh the one already read for this client and user.
    /// </summary>
    public async Task<Guid> GetSubscriberGuid(bool refresh)
    {
        UserCredential? credential = await CredentialStore.RetreiveAsync(appInfo.ServiceName);
        string key = clientUrl + "|" + credential?.Username;
        if (!refresh && SubscriberGuids.TryGetValue(key, out Guid known))
            return known;

        Guid guid = await GetAuthorized<Guid>("SubscriberGuid");
        SubscriberGuids[key] = guid;
        return guid;
    }

    /// <summary>
    /// Exchanges a sign-in service's token for the account's credential and saves it as the login.
    /// </summary>
    public async Task<SSOTokenLoginResponse> SSOTokenLogin(string lang, string token)
    {
        SSOTokenLoginResponse response = await TokenLogin("SSOTokenLogin", lang, token);
        await CredentialStore.StoreAsync(appInfo.ServiceName, new UserCredential(response.Username, HttpUtility.UrlEncode(response.Password)));
        return response;
    }

    /// <summary>
    /// Exchanges an OpenID Connect token for the account's credential (the caller saves it).
    /// </summary>
    public Task<SSOTokenLoginResponse> OidcTokenLogin(string lang, string token)
    {
        return TokenLogin("OidcTokenLogin", lang, token);
    }

    async Task<SSOTokenLoginResponse> TokenLogin(string path, string lang, string token)
    {
        return (await WebRequestor.PostAsync<SSOTokenLoginResponse>(http, Url(path), new Dictionary<string, string>
        {
            ["token"] = token ?? "",
            ["lang"] = lang ?? ""
        }, CancellationToken.None))!;
    }

    #endregion

    #region students

    public Task<AddStudentSettings> GetAddStudentSettings() => GetAuthorized<AddStudentSettings>("AddStudentSettings");

    public Task<List<Grade>> GetAddStudentGrades(string schoolId) => GetAuthorized<List<Grade>>("AddStudentGrades?schoolId=" + Query(schoolId));

    /// <summary>
    /// Links the district student matching the fields to the account. `district` is the school's ID.
    /// </summary>
    public async Task<AddStudentResults> AddStudent(string studentID, string district, Guid grade, int homeResidence, string lastName, DateTime birthDate, string firstName)
    {
        string body = JsonConvert.SerializeObject(new
        {
            StudentID = studentID,
            District = district,
            Grade = grade,
            HomeResidence = homeResidence,
            LastName = lastName,
            BirthDate = birthDate,
            FirstName = firstName
        });
        return (await WebRequestor.PostAsync<AddStudentResults>(http, Url("Students"), body, CancellationToken.None, await Bearer()))!;
    }

    public Task<List<SubscriberChild>> GetStudents() => GetAuthorized<List<SubscriberChild>>("Students");

    public async Task RemoveStudent(Guid subscriberChildGuid)
    {
        await WebRequestor.DeleteAsync(http, Url("Students/" + subscriberChildGuid), CancellationToken.None, await Bearer());
    }

    public Task<StudentInformationResponse> GetStudentInformation(Guid studentGuid, string lang) =>
        GetAuthorized<StudentInformationResponse>("Students/" + studentGuid + "/Information?lang=" + Query(lang));

    /// <summary>
    /// Each student's stop on each run, as the tracker settings keep radii for them.
    /// </summary>
    public Task<List<ChipmunkStudentStop>> GetStudentStops() => GetAuthorized<List<ChipmunkStudentStop>>("StudentStops");

    #endregion

    #region messages

    public Task<List<ChipmunkMessage>> GetChipmunkMessages() => GetAuthorized<List<ChipmunkMessage>>("Messages");

    /// <summary>
    /// Sends a message to the transportation office; Guid.Empty sends it for each of the account's
    /// students.
    /// </summary>
    public async Task<bool> SaveChipmunkMessage(Guid studentGuid, string studentId, DateTime sentTime, string message)
    {
        string body = JsonConvert.SerializeObject(new
        {
            StudentGuid = studentGuid,
            StudentID = studentId,
            SentTime = sentTime,
            Message = message
        });
        return await WebRequestor.PostAsync<bool>(http, Url("Messages"), body, CancellationToken.None, await Bearer());
    }

    #endregion

    #region ETAs

    public Task<SubscriberETAInformation> GetSubscriberETAInformation(string lang) =>
        GetAuthorized<SubscriberETAInformation>("ETA?lang=" + Query(lang));

    public Task<SubscriberETAInformation2> GetSubscriberETAInformation2(string lang) =>
        GetAuthorized<SubscriberETAInformation2>("ETA2?lang=" + Query(lang));

    #endregion

    #region user settings

    /// <summary>
    /// Fails with "Get UserSettings failed. No user with guid ... could be found" when none are saved.
    /// </summary>
    public Task<ChipmunkUserSettings> GetChipmunkUserSettings() => GetAuthorized<ChipmunkUserSettings>("UserSettings");

    public async Task UpdateChipmunkUserSettings(ChipmunkUserSettings settings)
    {
        string body = JsonConvert.SerializeObject(settings);
        await WebRequestor.PutAsync(http, Url("UserSettings"), CancellationToken.None, body, await Bearer());
    }

    public async Task DeleteChipmunkUserSettings(ChipmunkUserSettings settings)
    {
        await WebRequestor.DeleteAsync(http, Url("UserSettings"), CancellationToken.None, await Bearer());
    }

    #endregion
}

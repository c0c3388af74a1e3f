// Stands in for the phone: the platform's Essentials services (storage, network, app/device info, sign-in browser).
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using MauiAppInfo = Microsoft.Maui.ApplicationModel.IAppInfo;

namespace PhoneStandIn;

/// <summary>Installs the stand-ins behind MAUI's static Essentials facades (their internal SetDefault/SetCurrent).</summary>
static class Essentials
{
    public static void Install(Phone phone, string dataDir)
    {
        var storage = new PhoneStorage(Path.Combine(dataDir, "phone.json"));
        var info = new PhoneInfo();
        Set(typeof(Preferences), "SetDefault", storage);
        Set(typeof(SecureStorage), "SetDefault", storage);
        Set(typeof(Connectivity), "SetCurrent", new PhoneConnectivity());
        Set(typeof(AppInfo), "SetCurrent", info);
        Set(typeof(DeviceInfo), "SetCurrent", info);
        Set(typeof(DeviceDisplay), "SetCurrent", info);
        Set(typeof(WebAuthenticator), "SetDefault", new PhoneSignIn(phone));
    }

    static void Set(Type facade, string method, object implementation) =>
        facade.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
            .Invoke(null, new[] { implementation });
}

/// <summary>Preferences and SecureStorage, kept in one JSON file so the next start finds them.</summary>
sealed class PhoneStorage : IPreferences, ISecureStorage
{
    /// <summary>
    /// Secure-storage values sit in this group of the same plain JSON file as preferences, unlike
    /// MAUI's SecureStorage, which encrypts them with the platform's key store.
    /// </summary>
    const string Secure = "(secure)";
    readonly string file;
    readonly Dictionary<string, Dictionary<string, string>> data;

    public PhoneStorage(string file)
    {
        this.file = file;
        data = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)) ?? new()
            : new();
    }

    Dictionary<string, string> Store(string? name)
    {
        name ??= "";
        if (!data.TryGetValue(name, out var store))
            data[name] = store = new();
        return store;
    }

    void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file))!);
        File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        File.Move(file + ".tmp", file, true);
    }

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (data) return Store(sharedName).ContainsKey(key);
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (data) { Store(sharedName).Remove(key); Save(); }
    }

    public void Clear(string? sharedName = null)
    {
        lock (data) { Store(sharedName).Clear(); Save(); }
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (data)
        {
            if (value == null)
                Store(sharedName).Remove(key);
            else
                Store(sharedName)[key] = value switch
                {
                    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => value.ToString()!,
                };
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        string? text;
        lock (data)
            if (!Store(sharedName).TryGetValue(key, out text))
                return defaultValue;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    public Task<string?> GetAsync(string key)
    {
        lock (data)
            return Task.FromResult(Store(Secure).TryGetValue(key, out var v) ? v : null);
    }

    public Task SetAsync(string key, string value)
    {
        Set(key, value, Secure);
        return Task.CompletedTask;
    }

    bool ISecureStorage.Remove(string key)
    {
        lock (data)
        {
            var removed = Store(Secure).Remove(key);
            Save();
            return removed;
        }
    }

    public void RemoveAll() => Clear(Secure);
}

/// <summary>The phone is online.</summary>
sealed class PhoneConnectivity : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    /// <summary>
    /// Never raised here, unlike MAUI, where it fires when the network changes.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
}

/// <summary>Plain values for the app, the phone and its display.</summary>
sealed class PhoneInfo : MauiAppInfo, IDeviceInfo, IDeviceDisplay
{
    static readonly Version AppVersion = Assembly.Load("Chipmunk").GetName().Version ?? new Version(1, 0);

    public string PackageName => "com.busplanner.parent";
    string MauiAppInfo.Name => "Chipmunk";
    string MauiAppInfo.VersionString => AppVersion.ToString(3);
    Version MauiAppInfo.Version => AppVersion;
    public string BuildString => AppVersion.Revision.ToString(CultureInfo.InvariantCulture);
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    /// <summary>
    /// Does nothing here; MAUI opens the app's settings page.
    /// </summary>
    public void ShowSettingsUI() { }

    public string Model => "Text phone";
    public string Manufacturer => "Stand-in";
    string IDeviceInfo.Name => "text-phone";
    string IDeviceInfo.VersionString => "14";
    Version IDeviceInfo.Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;

    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo => new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

/// <summary>The sign-in browser: asks on the screen who signs in and answers with the token "sso:&lt;email&gt;".</summary>
sealed class PhoneSignIn : IWebAuthenticator
{
    readonly Phone phone;

    public PhoneSignIn(Phone phone) { this.phone = phone; }

    public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options) =>
        AuthenticateAsync(options, CancellationToken.None);

    /// <summary>
    /// No browser opens, and the callback URL and the cancellation token go unused; MAUI opens the
    /// system browser at the URL and returns what comes back to the callback URL.
    /// </summary>
    public async Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options, CancellationToken cancellationToken)
    {
        var email = await phone.Ask($"SIGN-IN at {options.Url}\nType the e-mail to sign in with (an empty line cancels):", null, null);
        if (string.IsNullOrWhiteSpace(email))
            throw new TaskCanceledException("The user canceled the sign-in.");
        var token = "sso:" + email.Trim();
        return new WebAuthenticatorResult(new Dictionary<string, string>
        {
            ["access_token"] = token,
            ["id_token"] = token,
            ["token_type"] = "Bearer",
            ["expires_in"] = "3600",
        });
    }
}

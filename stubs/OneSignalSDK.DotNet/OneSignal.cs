// Stand-in for the OneSignal push SDK (OneSignalSDK.DotNet): app id, push subscription, permission, tags and the notification-clicked event, kept on the phone.
using OneSignalSDK.DotNet.Core.Debug;
using OneSignalSDK.DotNet.Core.Notifications;
using OneSignalSDK.DotNet.Core.User;

namespace OneSignalSDK.DotNet
{
    /// <summary>
    /// Unlike this stub, the real SDK does not keep tags, the login or the subscription only in the
    /// phone's Preferences: it sends them to OneSignal's servers.
    /// </summary>
    public static class OneSignal
    {
        public static DebugManager Debug { get; } = new();
        public static NotificationsManager Notifications { get; } = new();
        public static UserManager User { get; } = new();

        internal static string AppId { get; private set; }

        public static void Initialize(string appId)
        {
            AppId = appId;
            // The subscription id is made once per install and kept, as the SDK does.
            if (Store.Get("subscription_id") == null)
                Store.Set("subscription_id", Guid.NewGuid().ToString());
            Debug.Log(LogLevel.INFO, $"initialized app {appId}, subscription {User.PushSubscription.Id}");
        }

        public static void Login(string externalId)
        {
            Store.Set("external_id", externalId);
            Debug.Log(LogLevel.INFO, $"login {externalId}");
        }

        /// <summary>Device stand-in hook: the user taps a push notification. Only a subscribed
        /// device gets one; returns whether it was delivered.</summary>
        public static bool OpenNotification(string title, string body)
        {
            if (AppId == null || !User.PushSubscription.OptedIn)
            {
                Debug.Log(LogLevel.WARN, $"notification '{title}' not delivered: device not subscribed");
                return false;
            }
            Notifications.RaiseClicked(new Notification(title, body));
            return true;
        }
    }

    /// <summary>What the SDK keeps on the phone, in its MAUI Preferences.</summary>
    internal static class Store
    {
        public static string Get(string key) => Preferences.Default.Get<string>("onesignal_" + key, null);

        public static void Set(string key, string value) => Preferences.Default.Set("onesignal_" + key, value);
    }
}

namespace OneSignalSDK.DotNet.Core.Debug
{
    public enum LogLevel { NONE, FATAL, ERROR, WARN, INFO, DEBUG, VERBOSE }

    public class DebugManager
    {
        public LogLevel LogLevel { get; set; } = LogLevel.WARN;

        internal void Log(LogLevel level, string message)
        {
            if (level <= LogLevel)
                System.Diagnostics.Debug.WriteLine($"OneSignal {level}: {message}");
        }
    }
}

namespace OneSignalSDK.DotNet.Core.Notifications
{
    public class Notification
    {
        public Notification(string title, string body)
        {
            Title = title;
            Body = body;
        }

        public string Title { get; }
        public string Body { get; }
    }

    public class NotificationClickedEventArgs : EventArgs
    {
        public NotificationClickedEventArgs(Notification notification) => Notification = notification;

        public Notification Notification { get; }
    }

    public class NotificationsManager
    {
        public event EventHandler<NotificationClickedEventArgs> Clicked;

        /// <summary>Whether the phone lets the app show notifications.</summary>
        public bool Permission => Store.Get("permission") == "granted";

        /// <summary>Device stand-in hook: the phone's permission dialog. Unset, the phone grants.</summary>
        public static Func<Task<bool>> PermissionPrompt { get; set; }

        /// <summary>
        /// fallbackToSettings is ignored here. The real SDK uses it to send the user to the app's
        /// settings once the in-app prompt can no longer be shown. In this stub, a stored "denied"
        /// just runs PermissionPrompt again.
        /// </summary>
        public async Task<bool> RequestPermissionAsync(bool fallbackToSettings)
        {
            if (Permission)
                return true;
            bool granted = PermissionPrompt == null || await PermissionPrompt();
            Store.Set("permission", granted ? "granted" : "denied");
            OneSignal.Debug.Log(Debug.LogLevel.INFO, "notification permission " + (granted ? "granted" : "denied"));
            return granted;
        }

        internal void RaiseClicked(Notification notification)
        {
            OneSignal.Debug.Log(Debug.LogLevel.INFO, $"notification clicked: {notification.Title}");
            Clicked?.Invoke(this, new NotificationClickedEventArgs(notification));
        }
    }
}

namespace OneSignalSDK.DotNet.Core.User
{
    public class PushSubscription
    {
        /// <summary>Made on Initialize; null before.</summary>
        public string Id => OneSignal.AppId == null ? null : Store.Get("subscription_id");

        /// <summary>Subscribed: the user opted in and the phone permits notifications.</summary>
        public bool OptedIn => Store.Get("opted_in") == "true" && OneSignal.Notifications.Permission;

        /// <summary>
        /// Unlike the real SDK, OptIn here never asks for notification permission. OptedIn stays
        /// false until RequestPermissionAsync has stored "granted".
        /// </summary>
        public void OptIn() => Store.Set("opted_in", "true");

        public void OptOut() => Store.Set("opted_in", "false");
    }

    public class UserManager
    {
        public PushSubscription PushSubscription { get; } = new();

        public void AddTag(string key, string value) => AddTags(new Dictionary<string, string> { { key, value } });

        public void AddTags(IDictionary<string, string> tags)
        {
            var all = GetTags();
            foreach (var tag in tags)
                all[tag.Key] = tag.Value;
            SaveTags(all);
        }

        public void RemoveTag(string key)
        {
            var all = GetTags();
            if (all.Remove(key))
                SaveTags(all);
        }

        /// <summary>The tags this user has, read back.</summary>
        public IDictionary<string, string> GetTags()
        {
            var json = Store.Get("tags");
            return json == null ? new Dictionary<string, string>()
                : System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(json);
        }

        void SaveTags(IDictionary<string, string> tags)
        {
            Store.Set("tags", System.Text.Json.JsonSerializer.Serialize(tags));
            OneSignal.Debug.Log(Debug.LogLevel.DEBUG, "tags " + string.Join(", ", tags.Select(t => t.Key + "=" + t.Value)));
        }
    }
}

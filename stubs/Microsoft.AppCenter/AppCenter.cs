// Stand-in for the App Center SDK (Microsoft.AppCenter, .Analytics, .Crashes): started services write their events and errors to the debug log instead of sending them.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly HashSet<Type> started = new();

        /// <summary>appSecret is "platform=secret;..." as the SDK takes it.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            foreach (var service in services)
                started.Add(service);
            Write("started " + string.Join(", ", services.Select(s => s.Name)));
        }

        internal static bool IsStarted(Type service) => started.Contains(service);

        internal static void Write(string line) => System.Diagnostics.Debug.WriteLine("AppCenter: " + line);

        internal static string Format(IDictionary<string, string> properties) =>
            properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Analytics)))
                AppCenter.Write("event " + name + AppCenter.Format(properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Crashes)))
                AppCenter.Write("error " + exception.GetType().Name + ": " + exception.Message + AppCenter.Format(properties));
        }
    }
}

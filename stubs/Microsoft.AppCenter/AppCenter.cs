// Stand-in for the App Center SDK (Microsoft.AppCenter, .Analytics, .Crashes): events and errors are written to the debug log instead of being sent.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>appSecret is "platform=secret;..." as the SDK takes it.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Write("started " + string.Join(", ", services.Select(s => s.Name)));
        }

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
            AppCenter.Write("error " + exception.GetType().Name + ": " + exception.Message + AppCenter.Format(properties));
        }
    }
}

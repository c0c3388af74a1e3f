/*
 * A static front that forwards log calls to one shared BulkLogger. UpdateSentrySettings pushes
 * settings and tags into each SentryLogger held by that BulkLogger. StackTraceLog and EnterPageLog
 * add the calling method or page to the message, and they only emit while UseStackTraceLogging is
 * true.
 */
using Sentry;
using System.Diagnostics;
using System.Reflection;

namespace Ralriren.Apps.Shared.Logging;

/// <summary>
/// All analytics logging interfaces and implementations
/// </summary>
public static class Logger
{
    /// <summary>
    /// The shared instance behind the logging methods below; UpdateSentrySettings searches its
    /// Loggers for SentryLogger entries.
    /// </summary>
    public static BulkLogger AnalyticsLoggers= new ();

    /// <summary>
    /// Configure the Sentry reporting for the target platform
    /// </summary>
    public static void UpdateSentrySettings(Dictionary<string, object> settings, Dictionary<string, string> tags)
    {
        // Only SentryLogger entries get the settings and tags, and other logger types are skipped;
        // with no SentryLogger present, nothing happens.
        AnalyticsLoggers.Loggers.Where(x => x is SentryLogger).ToList().ForEach(x => (x as SentryLogger).UpdateSettings(settings, tags));
    }

    private static bool UseStackTraceLogging = false;

    public static void Debug(string message)
    {
    }

    public static void Log(string category, string message)
    {
        // Wraps the plain message as a one-entry dictionary under the key "message", so it goes
        // through the same path as the dictionary overload.
        AnalyticsLoggers.Log(category, new Dictionary<string, string>() {{"message", message}});
    }

    public static void Log(string Category, Dictionary<string, string> dict)
    {
        AnalyticsLoggers.Log(Category, dict);
    }

    public static void Info(string message)
    {
        AnalyticsLoggers.Info(message);
    }

    public static void StackTraceLog(string message = "")
    {
        if (UseStackTraceLogging)
        {
            // StackFrame(1) skips this method's own frame, so the name comes from whoever called
            // StackTraceLog; an unresolved type falls back to "unknown".
            MethodBase? methodBase = new StackFrame(1).GetMethod();
            string caller = (methodBase?.ReflectedType?.FullName ?? "unknown") + "." + methodBase?.Name;
            AnalyticsLoggers.Info(caller + " " + message);
        }
    }

    public static void EnterPageLog(string message = "")
    {
        if (UseStackTraceLogging)
        {
            MethodBase? methodBase = new StackFrame(1).GetMethod();
            // Only the caller's declaring type is used as the page name, with no fallback, so an
            // unresolved frame yields just "EnterPage: ".
            string page = "EnterPage: " + methodBase?.ReflectedType?.FullName;
            AnalyticsLoggers.Info(page + " " + message);
        }
    }

    public static void Warn(string message)
    {
        AnalyticsLoggers.Warn(message);
    }

    public static void Error(string message)
    {
        AnalyticsLoggers.Error(message);
    }

    public static void Error(Exception ex)
    {
        AnalyticsLoggers.ReportException(ex);
    }

    /// <summary>
    /// The message and the optional context travel with the exception; context may be null.
    /// </summary>
    public static void Error(string message, Exception ex, Dictionary<string, string>? context = null)
    {
        AnalyticsLoggers.ReportException(ex, message, context);
    }

    /// <summary>
    /// Sends one test entry through each logging method and stamps each message with the current
    /// time, so entries from separate runs can be told apart.
    /// </summary>
    public static void TestLogging()
    {
        Debug($"Test_Debug_Message {DateTime.Now}");
        Info($"Test_Info_Message {DateTime.Now}");
        Log("Test_Category", new Dictionary<string, string> {{"test", "true"}, {"level", "unknown"}});
        Warn($"Test_Warn_Message {DateTime.Now}");
        Error($"Test_Error_Message {DateTime.Now}");
        Error(new Exception($"Test_Exception_1 {DateTime.Now}"));
        Error($"Test_ErrorException_2 {DateTime.Now}", new Exception($"Test_Exception_2 {DateTime.Now}"), new Dictionary<string, string> {{"test", "true"}, {"level", "error"}});
    }
}

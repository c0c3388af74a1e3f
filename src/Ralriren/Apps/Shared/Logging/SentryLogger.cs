/*
 * Sends log output to Sentry. Debug, info and category logs become breadcrumbs that are attached
 * to later events. Warnings, errors and exceptions are captured as events, and that work is posted
 * to the main thread. UpdateSettings sets settings and tags on the global scope and keeps the
 * settings, which are attached again to exceptions reported with a context.
 */
using Microsoft.Maui.ApplicationModel;
using Sentry;

namespace Ralriren.Apps.Shared.Logging;

public class SentryLogger: IAnalyticsLogger
{
    /// <summary>
    /// This stays null until UpdateSettings runs, so a contextual exception reported before then
    /// attaches a null Settings context.
    /// </summary>
    private Dictionary<string, object> Settings;

    public SentryLogger()
{
}

    public void UpdateSettings(Dictionary<string, object> settings, Dictionary<string, string> tags)
    {
        Settings = settings;
        SentrySdk.ConfigureScope(
            scope =>
            {
                scope.Contexts["Settings"] = Settings;
                scope.SetTags(tags);
            }
        );
    }

    public void Debug(string msg)
    {
        SentrySdk.AddBreadcrumb(msg, null, null, null, BreadcrumbLevel.Debug);
    }

    public void Info(string msg)
    {
        SentrySdk.AddBreadcrumb(msg, null, null, null , BreadcrumbLevel.Info);
    }

    public void Warn(string msg)
    {
        // A warning both adds a breadcrumb and raises an event; the work is posted to the main
        // thread, so it runs later and the caller does not wait for it.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            SentrySdk.AddBreadcrumb(msg, null, null, null, BreadcrumbLevel.Warning);
            SentrySdk.CaptureMessage(msg, SentryLevel.Warning);
        });
    }

    public void Error(string msg)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            SentrySdk.CaptureMessage(msg, SentryLevel.Error);
        });
    }

    public void Log(string category, Dictionary<string, string> contents)
    {
        SentrySdk.AddBreadcrumb("",category,null,contents,BreadcrumbLevel.Info);
    }

    public void ReportException(Exception e)
    {

        MainThread.BeginInvokeOnMainThread(() => {
            SentrySdk.CaptureException(e);
        });
    }

    public void ReportException(Exception e, string msg, Dictionary<string, string>? context = null)
    {
        MainThread.BeginInvokeOnMainThread(() => {
            SentrySdk.CaptureException(e, scope =>
            {
                if (context != null)
                {
                    scope.Contexts["context"] = new object[] { context };
                    scope.Contexts["Settings"] = Settings;
                }

                scope.Contexts["ErrorMsg"] = msg;
            });
        });
    }
}

namespace Ralriren.Apps.Shared.Logging;

public class PlatformLogger: IAnalyticsLogger
{
    public void Debug(string msg)
    {
            #if ANDROID
        global::Android.Util.Log.Debug("ralriren", DateTime.Now + " " + msg);
            #else
        System.Diagnostics.Debug.WriteLine(DateTime.Now + " " + msg);
            #endif
    }

    public void Info(string msg)
    {
            #if ANDROID
        global::Android.Util.Log.Info("ralriren", DateTime.Now + " " + msg);
            #else
        System.Diagnostics.Debug.WriteLine(DateTime.Now + " " + msg);
            #endif
    }


    public void Warn(string msg)
    {
            #if ANDROID
        global::Android.Util.Log.Warn("ralriren", DateTime.Now + " " + msg);
            #else
        System.Diagnostics.Debug.WriteLine(DateTime.Now + " " + msg);
            #endif
    }


    public void Error(string msg)
    {
            #if ANDROID
        global::Android.Util.Log.Error("ralriren", DateTime.Now + " "+msg);
            #else
        System.Diagnostics.Debug.WriteLine(DateTime.Now + " " + msg);
            #endif
    }


    public void Log(string category, Dictionary<string, string> contents)
    {
    }

    public void ReportException(Exception e)
    {
        Error(e.Message);
    }

    public void ReportException(Exception e, string msg, Dictionary<string, string>? context = null)
    {
        Error(msg + " " + e.Message);
    }
}

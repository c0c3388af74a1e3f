/*
 * Forwards every logging call to the static AppCenterReporting methods, and each call does nothing
 * until AppCenterReporting.Init sets a non-empty id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralriren.Apps.Shared.Logging
{
    
    public class AppCenterLogger : IAnalyticsLogger
    {
        /// <summary>
        /// These are explicit implementations, so the level methods can be called only through an
        /// IAnalyticsLogger reference.
        /// </summary>
        void IAnalyticsLogger.Debug(string msg)
        {
            AppCenterReporting.LogDebug(msg);
        }


        void IAnalyticsLogger.Info(string msg)
        {
            AppCenterReporting.Log("Info", msg);
        }

        void IAnalyticsLogger.Warn(string msg)
        {
            AppCenterReporting.LogWarning(msg);
        }

        void IAnalyticsLogger.Error(string msg)
        {
            // This is sent as an analytics event named Error, not as a Crashes report.
            AppCenterReporting.Log("Error", msg);
        }

        void IAnalyticsLogger.ReportException(Exception e)
        {
            AppCenterReporting.ReportCaughtException(e);
        }

        void IAnalyticsLogger.ReportException(Exception e, string msg, Dictionary<string, string> context)
        {
            // Adds device keys, caught and error_msg into the caller's dictionary, overwriting any
            // entries with the same names.
            AppCenterReporting.ReportCaughtException(e, msg, context);
        }

        public void Log(string category, Dictionary<string, string> contents)
        {
            AppCenterReporting.Log(category, contents);
        }
    }
}

/*
 * Defines the logging contract that AppCenterLogger and BulkLogger implement.
 */
using Microsoft.Maui;
using System;
using System.Collections.Generic;

namespace Ralriren.Apps.Shared.Logging
{
    public interface IAnalyticsLogger
    {
        /// <summary>
        /// Default method, reachable only through an IAnalyticsLogger reference, that routes the
        /// exception to ReportException(e).
        /// </summary>
        public void Error(Exception e)
        {
            ReportException(e);
        }

        void ReportException(Exception e);
        void ReportException(Exception e, string msg, Dictionary<string, string> context = null);
        void Log(string category, Dictionary<string, string> contents);

        void Debug(string msg);
        void Info(string msg);
        void Warn(string msg);
        void Error(string msg);
    }
}

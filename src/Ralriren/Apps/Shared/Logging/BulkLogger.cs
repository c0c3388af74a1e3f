/*
 * Fans each logging call out to every logger in Loggers, in list order. The list starts empty and
 * is built with AppendLogger, and with no loggers each call does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralriren.Apps.Shared.Logging
{
    public class BulkLogger : IAnalyticsLogger
    {
        public List<IAnalyticsLogger> Loggers { get; set; }

        public BulkLogger()
        {
            Loggers = new List<IAnalyticsLogger>();
        }

        public BulkLogger AppendLogger(IAnalyticsLogger log)
        {
            Loggers.Add(log);
            // Returns itself so calls can chain, e.g. new
            // BulkLogger().AppendLogger(a).AppendLogger(b).
            return this;
        }

        public void Debug(string msg)
        {
            // If one logger throws, ForEach stops, so the loggers after it miss that call.
            Loggers.ForEach(logger => logger.Debug(msg));
        }

        public void Info(string msg)
        {
            Loggers.ForEach(logger => logger.Info(msg));
        }

        public void Warn(string msg)
        {
            Loggers.ForEach(logger => logger.Warn(msg));
        }

        public void Error(string msg)
        {
            Loggers.ForEach(logger => logger.Error(msg));
        }

        public void ReportException(Exception e)
        {
            Loggers.ForEach(logger => logger.ReportException(e));
        }

        public void ReportException(Exception e, string msg, Dictionary<string, string> context)
        {
            // Each logger gets the same context dictionary in turn, so keys that one logger adds
            // are seen by the next.
            Loggers.ForEach(logger => logger.ReportException(e, msg, context));
        }

        public void Log(string category, Dictionary<string, string> contents)
        {
            Loggers.ForEach(logger => logger.Log(category, contents));
        }
    }
}

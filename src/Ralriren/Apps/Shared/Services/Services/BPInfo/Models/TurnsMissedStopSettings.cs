/*
 * Groups radius, duration and speed values for missed stops, with defaults and export as a
 * prefixed dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ralriren.Apps.Shared.Services.Services.BPInfo.Models
{
    public class TurnsMissedStopSettings
    {
        public double StopRadius { get; set; }
        public double StopDuration { get; set; }
        public double StopSpeed { get; set; }

        /// <summary>
        /// StopDuration counts seconds: 5.0 gives a five-second span.
        /// </summary>
        public TimeSpan Duration => TimeSpan.FromSeconds(StopDuration);

        public static TurnsMissedStopSettings GetDefault()
        {
            return new TurnsMissedStopSettings
            {
                StopRadius    = 50.0,
                StopDuration  = 5.0,
                StopSpeed     = 2.0
            };
        }

        public Dictionary<string, object> ToDictionary()
        {
            var type = typeof(TurnsMissedStopSettings);
            // Duration is included as it is a public instance property; keys read like
            // MissedStopSetting_StopRadius.
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public).ToDictionary(x => "MissedStopSetting_" + x.Name, x => x.GetValue(this) ?? "null");
        }
    }
}

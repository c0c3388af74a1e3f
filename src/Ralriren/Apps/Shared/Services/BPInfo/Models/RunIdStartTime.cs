/*
 * Describes a run version with its time window and builds the text shown for it. The parameterless
 * constructor makes an "all runs" entry. The string constructor makes an entry with custom text.
 * Both cover the full DateTime range and have an empty Guid.
 */
using Ralriren.Apps.Shared.Localization;
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class RunIdStartTime
    {
        public Guid RunVGuid { get; set; }
        public String RunId { get; set; }
        public String RunDescription { get; set; }
        public String Component { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance. Setting it to false makes every DisplayString
        /// show only the run id.
        /// </summary>
        public static bool ShowRunDescription = true;
        public String RouteID { get; set; }

        public String DisplayString
        {
            get
            {
                // Example: RunId "12" with RunDescription "North" gives "12 - North". With an
                // empty description, or with ShowRunDescription false, it gives "12".
                return (!ShowRunDescription || String.IsNullOrEmpty(RunDescription)) ? RunId : (RunId + " - " + RunDescription);
            }
        }

        public RunIdStartTime(Guid runVGuid, String runId, String runDescription, String component, DateTime startTime, DateTime endTime)
        {
            this.RunVGuid = runVGuid;
            this.RunId = runId;
            this.RunDescription = runDescription;
            this.Component = component;
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        /// <summary>
        /// RouteID is not set by any constructor, so it stays null until assigned.
        /// </summary>
        public RunIdStartTime()
        {
            this.RunVGuid = Guid.Empty;
            this.RunId = Translations.AllRuns;
            this.RunDescription = "";
            this.Component = "";
            this.StartTime = DateTime.MinValue;
            this.EndTime = DateTime.MaxValue;
        }

        public RunIdStartTime(String runIdText)
        {
            this.RunVGuid = Guid.Empty;
            this.RunId = runIdText;
            this.RunDescription = "";
            this.Component = "";
            this.StartTime = DateTime.MinValue;
            this.EndTime = DateTime.MaxValue;
        }
    }
}

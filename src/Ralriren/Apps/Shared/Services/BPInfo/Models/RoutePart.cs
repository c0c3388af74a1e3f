/*
 * Holds the figures for one part of a route. These are identifiers, rider and stop counts,
 * distance in metres, start and end times as integers, duration and slack in seconds, and a run
 * variation number. PartType gives the kind of part, and Type is a separate integer code.
 */
using Ralriren.Apps.Shared.Localization;
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class RoutePart
    {
        public RoutePartType PartType { get; set; }
        public Guid Guid { get; set; }
        public String DisplayId { get; set; }
        public String Id { get; set; }
        public String Description { get; set; }
        public int Type { get; set; }
        public int NumberOfRiders { get; set; }
        public bool IncludesFutureRiders { get; set; }
        public int NumberOfStops { get; set; }
        public double DistanceInMetres { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public double TimeInSeconds { get; set; }
        public double SlackInSeconds { get; set; }
        public int RunVariation { get; set; }
    }
}

/*
 * One turn-by-turn step of a run version. It holds the order, text, distance, time and direction
 * type, plus bus-stop details and the change in load at that point.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class TurnsDirection
    {
        public Guid RunVGuid { get; set; }
        public int Order { get; set; }
        public String DirectionText { get; set; }
        public double Distance { get; set; }
        public DateTime Time { get; set; }
        public DirectionType Type { get; set; }
        public bool IsBusStop { get; set; }
        public int LoadChange { get; set; }
        public Guid BusStopGuid { get; set; }
    }
}

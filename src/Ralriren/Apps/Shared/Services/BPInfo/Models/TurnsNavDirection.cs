/*
 * Holds one navigation step along a run: a location, a direction, and the bus stop it belongs to,
 * if any. Its text joins the localized direction label with stop text. The helper methods tell
 * polyline segments, start and end, bus stops and roundabout steps apart.
 */
using System;
using System.Collections.Generic;
using Ralriren.Apps.Shared.Localization;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class TurnsNavDirection
    {
        /// <summary>
        /// Both start at double.MaxValue so the first real distance is always smaller.
        /// ProcessDistance then keeps the minimum in closestDistToTurn.
        /// </summary>
        public double SpokenDistance { get; set; } = double.MaxValue;
        public double closestDistToTurn { get; set; } = double.MaxValue;

        public TurnsNavDirection() { }

        /// <summary>
        /// Builds a step at a location with no direction yet. ACTION_UNKNOWN makes IsPolylineSeg
        /// true, and the empty BusStopGuid makes IsBusStop false.
        /// </summary>
        public TurnsNavDirection(LatLong location)
        {
            Distance = 0;
            LatLong = location;
            BusStopGuid = System.Guid.Empty;
            BusStopID = String.Empty;
            TurnDirection = DirectionType.ACTION_UNKNOWN;
        }
        public LatLong LatLong { get; set; }
        public DirectionType TurnDirection { get; set; }
        public Guid BusStopGuid { get; set; }
        public string BusStopID { get; set; }
        public string BusStopDescription { get; set; }
        public DateTime Time { get; set; }
        public double Distance { get; set; }
        public Guid RunVGuid { get; set; }
        public string RouteID { get; set; }
        /// <summary>
        /// the name of each school served at this stop
        /// </summary>
        public List<string> SchoolNames { get; set; }

        public string DirectionText
        {
            get
            {
                // Example: a STOP step whose BusStopDescription is "Gym door" gives the STOP
                // translation, a space, then "Gym door". Every other direction uses BusStopID
                // instead.
                return TurnDirection.GetTranslation() + " " + GetDescriptionText();
            }
        }

        public string GetDescriptionText()
        {
            return (TurnDirection == DirectionType.STOP) ? BusStopDescription : BusStopID;
        }

        public bool Serviced { get; set; }
        public bool Skipped { get; set; }

        public void ProcessDistance(double dist)
        {
            closestDistToTurn = Math.Min(closestDistToTurn, dist);
        }

        public bool IsPolylineSeg => (this.TurnDirection == DirectionType.ACTION_UNKNOWN) ||
                                        (this.TurnDirection == DirectionType.DISTANCE);
        public bool IsStartOrEnd()
        {
            return (this.TurnDirection == DirectionType.START) ||
                      (this.TurnDirection == DirectionType.END);
        }
        public bool IsBusStop()
        {
            return this.BusStopGuid != System.Guid.Empty;
        }
        public bool IsRoundaboutExit()
        {
            // Treats any direction whose enum value lies between EXIT1 and EXIT10, inclusive, as a
            // roundabout exit.
            return (this.TurnDirection >= DirectionType.EXIT1) &&
                      (this.TurnDirection <= DirectionType.EXIT10);
        }

        public bool IsRoundaboutEntrance()
        {
            return this.TurnDirection == DirectionType.ENTERROUNDABOUT;
        }
    }
}

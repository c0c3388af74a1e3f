/*
 * Carries estimated-arrival data for one student. It includes the planned stop time and the offset
 * from it, the stop, school and bus positions, and whether the stop was skipped or serviced. It
 * also holds why an estimate may be missing and a trail of timed bus positions. ETAMessage pairs a
 * message with an error flag.
 */
using Ralriren.Apps.Shared.Localization;
using System;
using System.Collections.Generic;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public struct ETAMessage
    {
        private string _message;
        private bool _isError;

        public ETAMessage(string message, bool isError, TimeSpan? ETA)
        {
            _message = message;
            _isError = isError;
        }
        public ETAMessage(string message, bool isError)
        {
            _message = message;
            _isError = isError;
        }
        /// <summary>
        /// Message and IsError only expose fields that the constructors set, so an ETAMessage
        /// cannot change after it is built.
        /// </summary>
        public string Message => _message;
        public bool IsError => _isError;
    }

    public class StudentETA
    {
        public String StudentName { get; set; }
        public Guid StudentGuid { get; set; }
        public DateTime PlannedStopArrival { get; set; }
        public double SecondsDifferentFromPlanned { get; set; }
        public double StopLatitude { get; set; }
        public double StopLongitude { get; set; }
        public double SchoolLatitude { get; set; }
        public double SchoolLongitude { get; set; }
        public bool StopSkipped { get; set; }
        public bool StopServiced { get; set; }
        public double BusLatitude { get; set; }
        public double BusLongitude { get; set; }
        public int BusHeading { get; set; }
        /// <summary>
        /// When this is false, UnavailableReason holds the reason an estimate is missing.
        /// </summary>
        public bool ETAAvailable { get; set; }
        public ETAUnavailableReason UnavailableReason { get; set; }
        public String StopDescription { get; set; }
        public Guid StopGuid { get; set; }
        public String SchoolStopDescription { get; set; }
        public String SchoolStopServicedText { get; set; }
        public List<BusPathPoint> BusPath { get; set; }
    }

    /// <summary>
    /// A time-stamped bus position, set in one call by its constructor. StudentETA.BusPath holds a
    /// list of these.
    /// </summary>
    public class BusPathPoint
    {
        public BusPathPoint(DateTime time, double lat, double lng)
        {
            Time = time;
            Latitude = lat;
            Longitude = lng;
        }

        public DateTime Time { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

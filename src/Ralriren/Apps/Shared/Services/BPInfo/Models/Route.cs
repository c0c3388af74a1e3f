/*
 * Describes a route with its operator, vehicle, driver and capacity text, and its list of
 * variations.
 */
using System;
using System.Collections.Generic;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class Route
    {
        public String Id { get; set; }
        public String Description { get; set; }
        public String OperatorName { get; set; }
        public String VehicleId { get; set; }
        public String DriverName { get; set; }
        public String CapacityDetails { get; set; }
        public List<Variation> Variations { get; set; }

        /// <summary>
        /// Starts Variations as an empty list, so callers can add to it without a null check.
        /// </summary>
        public Route()
        {
            Variations = new List<Variation>();
        }
    }
}

/*
 * Pairs a vehicle's Guid with its text identifier.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class GPSVehicleID
    {
        public Guid VehicleGuid { get; set; }
        public String VehicleID { get; set; }
    }
}

/*
 * Holds one card scan reported for a vehicle: the card and vehicle IDs, when and where it
 * happened, and its scan type.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class AVLScanEvent
  {
    public string ScanCardID { get; set; }
    public string AVLVehicleID { get; set; }
    public DateTime ScanTime { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public ScanEventType ScanType { get; set; }
  }
}

using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  // this class represents a stop for a specific trip on a route.
  // A generic bus stop that is on every route at with the same id has a null BusStopGuid value.
  // Optional info for the stops, like times, are filled based on the RunGuid values in the destination.
  public class BusStop
  {
    public Guid BusStopGuid { get; set; }
    public string Id { get; set; }
    public string Description { get; set; }
    public BusStopTypeEnum Type { get; set; }
    public int Time { get; set; }
    public int Arrive { get; set; }
    public int Depart { get; set; }
    public int Riders { get; set; }
    public double Load { get; set; }
    public bool IsPickup { get; set; }
    public bool IsDropoff { get; set; }
  }

  /// <summary>
  /// A home stop is one where the student is dropped off, whether it is a drop-off-only stop or a
  /// pickup/drop-off stop.
  /// </summary>
  public static class BusStopTypeHelpers
  {
    public static bool IsHomeStop(this BusStopTypeEnum busStopType)
    {
      return busStopType == BusStopTypeEnum.PickupDropoff || busStopType == BusStopTypeEnum.Dropoff;
    }
  }
}

/*
 * Lists the kinds of bus stop, from pickups and dropoffs to turnaround points.
 */
namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

public enum BusStopTypeEnum
{
    Pickup,
    Dropoff,
    SchoolPickup,
    SchoolDropoff,
    TransferPickup,
    TransferDropoff,
    WayPoint,
    TurnaroundPoint,
    PickupDropoff
}

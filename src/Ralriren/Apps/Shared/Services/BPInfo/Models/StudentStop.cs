namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// One stop of a student's trip to or from school, with its time, route run, operator and seat.
/// </summary>
public class StudentStop
{
    public BusStopTypeEnum StopType { get; set; }
    public string StopTime { get; set; }
    public string StopText { get; set; }
    public string RouteRunText { get; set; }
    public string OperatorText { get; set; }
    public string Seat { get; set; }

    public bool IsTransferDropOff => StopType == BusStopTypeEnum.TransferDropoff;

    /// <summary>
    /// The student boards the bus here.
    /// </summary>
    public bool IsPickupStop =>
        StopType == BusStopTypeEnum.Pickup || StopType == BusStopTypeEnum.PickupDropoff ||
        StopType == BusStopTypeEnum.SchoolPickup || StopType == BusStopTypeEnum.TransferPickup;

    public bool OperatorVisible => !string.IsNullOrEmpty(OperatorText);

    /// <summary>
    /// The transfer image at a transfer, otherwise the getting-on or getting-off image.
    /// </summary>
    public string TransportationIcon =>
        StopType == BusStopTypeEnum.TransferPickup || StopType == BusStopTypeEnum.TransferDropoff ? "transfer.png"
        : IsPickupStop ? "onbus.png"
        : "offbus.png";
}

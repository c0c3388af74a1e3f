namespace Chipmunk.Models;

/// <summary>
/// One timestamped point of the path a bus has driven, as drawn on the map.
/// </summary>
public class BusPathPoint : Ralriren.Apps.Shared.Services.BPInfo.Models.BusPathPoint
{
    public BusPathPoint(DateTime time, double lat, double lng) : base(time, lat, lng)
    {
    }

    public BusPathPoint(Ralriren.Apps.Shared.Services.BPInfo.Models.BusPathPoint point)
        : base(point.Time, point.Latitude, point.Longitude)
    {
    }
}

namespace Chipmunk.Models;

/// <summary>
/// One timestamped point of the path a bus has driven, as drawn on the map.
/// </summary>
public class BusPathPoint
{
    public DateTime Time { get; set; }

    public double Latitude { get; set; }

    public double Longitude { get; set; }

    public BusPathPoint(DateTime time, double lat, double lng)
    {
        Time = time;
        Latitude = lat;
        Longitude = lng;
    }

    public BusPathPoint(Ralriren.Apps.Shared.Services.BPInfo.Models.BusPathPoint point)
        : this(point.Time, point.Latitude, point.Longitude)
    {
    }
}

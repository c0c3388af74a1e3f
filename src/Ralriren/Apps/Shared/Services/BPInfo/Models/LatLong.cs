namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// A position in degrees (WGS84).
/// </summary>
public class LatLong
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }

    public LatLong(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }
}

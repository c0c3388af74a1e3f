/*
 * Map helpers for MAUI: they add pins only when the input passes checks, and they build a fixed
 * North America span, a styled circle and a span that fits a list of pins. AutoSizeMap falls back
 * to NorthAmerica when it has no pins. The coordinate overload of AddPinIfValid validates through
 * DistanceUtil.LatLongIsValid.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace Ralriren.Apps.Shared.Utilities;

public static class MAUIMapUtilities
{
    public static bool AddPinIfValid(this Map map, Location position, string? label = null)
    {
        // Only nulls are rejected here; the Location's coordinates are not range- or zero-checked,
        // unlike in the double overload.
        if(map == null || position == null)
        {
            return false;
        }

        var pin = new Pin
        {
            Location = position
        };

        if(string.IsNullOrEmpty(label) is false)
        {
            pin.Label = label;
        }

        map.Pins.Add(pin);

        return true;
    }

    public static bool AddPinIfValid(this Map map, double latitude, double longitude, string? label = null)
    {
        // Out-of-range values and any zero coordinate are rejected, so no pin is added.
        if(map == null || DistanceUtil.LatLongIsValid(latitude, longitude, true) is false)
        {
            return false;
        }

        var pin = new Pin
        {
            Location = new Location(latitude, longitude)
        };

        if (string.IsNullOrEmpty(label) is false)
        {
            pin.Label = label;
        }

        map.Pins.Add(pin);

        return true;
    }

    /// <summary>
    /// default map span showing north america
    /// </summary>
    public static MapSpan NorthAmerica
    {
        // Builds a new span on every access.
        get => MapSpan.FromCenterAndRadius(new Location(47.836377, -96.569442), Distance.FromKilometers(2500));
    }
    
    public static Circle MakeCircle(Location center, Distance radius)
    {
        return new Circle
        {
            Center = center,
            Radius = radius,
            StrokeColor = Color.FromArgb("#88FF0000"),
            StrokeWidth = 8,
            FillColor = Color.FromArgb("#88FFC0CB"),
        };
    }

    public static MapSpan AutoSizeMap(List<Pin> mapPins, Distance? buffer = null)
    {
        if (mapPins == null  || mapPins.Count == 0)
        {
            return NorthAmerica;
        }

        // The default of 200 m applies only to the single-pin case; with two or more pins the
        // radius is recomputed and the given buffer is not used.
        buffer ??= Distance.FromMeters(200);

        if (mapPins.Count == 1)
        {
            return MapSpan.FromCenterAndRadius(mapPins[0].Location, buffer.Value);
        }

        double sumLat = 0;
        double sumLong = 0;

        foreach (var pin in mapPins)
        {
            sumLat += pin.Location.Latitude;
            sumLong += pin.Location.Longitude;
        }

        // The center is the plain average of the pin coordinates.
        var center = new Location(sumLat / mapPins.Count, sumLong / mapPins.Count);

        var maxdist = 0.0;
        foreach (var pin in mapPins)
        {
            var dist = Distance.BetweenPositions(center, pin.Location).Meters;
            maxdist = Math.Max(maxdist, dist);
        }
        // The radius is 1.2 times the farthest pin's distance from the center, so a farthest pin
        // 1000 m away gives a 1200 m radius.
        buffer = Distance.FromMeters(maxdist*1.2);

        return MapSpan.FromCenterAndRadius(center, buffer.Value);
    }

}

// Stand-in for Microsoft.Maui.Maps / Microsoft.Maui.Controls.Maps: a map view that holds its pins, shapes and visible region, with real distance arithmetic.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Maps;

namespace Microsoft.Maui.Maps
{
    public readonly struct Distance
    {
        const double MetersPerKilometer = 1000.0;
        const double MetersPerMile = 1609.344;
        const double EarthRadiusMeters = 6371008.8;

        Distance(double meters) => Meters = meters;

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new(meters);
        public static Distance FromKilometers(double kilometers) => new(kilometers * MetersPerKilometer);
        public static Distance FromMiles(double miles) => new(miles * MetersPerMile);

        /// <summary>Great-circle (haversine) distance between two places.</summary>
        public static Distance BetweenPositions(Location position1, Location position2)
        {
            double lat1 = DegToRad(position1.Latitude), lat2 = DegToRad(position2.Latitude);
            double dLat = lat2 - lat1;
            double dLon = DegToRad(position2.Longitude - position1.Longitude);
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return new(2 * EarthRadiusMeters * Math.Asin(Math.Min(1, Math.Sqrt(h))));
        }

        internal static double DegToRad(double degrees) => degrees * Math.PI / 180.0;

        public override string ToString() => $"{Meters:0.#} m";
    }

    public class MapSpan
    {
        const double MetersPerDegreeLatitude = 111_320.0;

        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            this.latitudeDegrees = Math.Min(latitudeDegrees, 90.0);
            this.longitudeDegrees = Math.Min(longitudeDegrees, 180.0);
        }

        readonly double latitudeDegrees;
        readonly double longitudeDegrees;

        public Location Center { get; }

        /// <summary>Half the shorter side of the span.</summary>
        public Distance Radius
        {
            get
            {
                double latMeters = latitudeDegrees * MetersPerDegreeLatitude;
                double lonMeters = longitudeDegrees * MetersPerDegreeLatitude * Math.Cos(Distance.DegToRad(Center.Latitude));
                return Distance.FromMeters(Math.Min(latMeters, lonMeters) / 2);
            }
        }

        public static MapSpan FromCenterAndRadius(Location center, Distance radius)
        {
            double latDegrees = 2 * radius.Meters / MetersPerDegreeLatitude;
            double lonDegrees = latDegrees / Math.Max(Math.Cos(Distance.DegToRad(center.Latitude)), 1e-6);
            return new MapSpan(center, latDegrees, lonDegrees);
        }

        public override string ToString() => $"{Center.Latitude:0.#####},{Center.Longitude:0.#####} ±{Radius}";
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    public class Map : View
    {
        /// <summary>
        /// A plain list, so adding pins notifies nothing; MAUI's Map keeps pins and elements in
        /// observable collections that its handler follows.
        /// </summary>
        public IList<Pin> Pins { get; } = new List<Pin>();

        public IList<MapElement> MapElements { get; } = new List<MapElement>();

        /// <summary>The region on screen: where MoveToRegion last put it.</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// VisibleRegion is null until the first call and changes only here; in MAUI the platform
        /// map also updates it when the user pans or zooms.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            ArgumentNullException.ThrowIfNull(mapSpan);
            VisibleRegion = mapSpan;
        }
    }

    public class Pin : Element
    {
        public Location Location { get; set; }

        public string Label { get; set; }
    }

    public abstract class MapElement : Element
    {
        public Color StrokeColor { get; set; } = Colors.Black;

        public float StrokeWidth { get; set; } = 5f;
    }

    public class Circle : MapElement
    {
        public Location Center { get; set; }

        public Distance Radius { get; set; }

        public Color FillColor { get; set; } = Colors.Transparent;
    }

    public class Polyline : MapElement
    {
        /// <summary>The line's points, in order.</summary>
        public IList<Location> Geopath { get; } = new List<Location>();
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>The map here is drawn by no platform control, so there are no handlers to add.</summary>
        public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder) => builder;
    }
}

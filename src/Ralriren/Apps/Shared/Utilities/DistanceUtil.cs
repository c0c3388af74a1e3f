/*
 * Checks latitude/longitude pairs and does spherical geometry on them: great-circle distance,
 * initial bearing, projection onto a great circle and distance to a segment. The LatLong overloads
 * unpack their coordinates and call the double overloads. DistanceMeters is the core that
 * WithinRadius, DistanceKM, Equals and MetersOffLine all build on. The only shared value is the
 * EarthRadius constant, and only ProjectOnto uses it; DistanceMeters uses its own fixed
 * meters-per-degree factor instead.
 */
using Ralriren.Apps.Shared.Services.BPInfo.Models;

namespace Ralriren.Apps.Shared.Utilities;

public static class DistanceUtil
{
    const double EarthRadius = 6371000; // in meters

    private static bool ValidLatitude(double latitude) // WGS84 compliant range
    {
        return latitude >= -90 && latitude <= 90;
    }

    private static bool ValidLongitude(double longitude) // WGS84 compliant range
    {
        return longitude >= -180 && longitude <= 180;
    }

    public static bool LatLongIsValid(double latitude, double longitude, bool bZeroInvalid = true)
    {
        if (!ValidLatitude(latitude) || !ValidLongitude(longitude))
        {
            return false;
        }
        // With the zero check on, a zero in either coordinate rejects the pair, so (0, 45) is
        // invalid as well as (0, 0).
        return bZeroInvalid ? (latitude != 0 && longitude != 0) : true ;
    }

    public static bool IsValid(this LatLong? point, bool ZeroInvalid = true)
    {
        // Extension method: a null point counts as invalid, so it can be called on a null LatLong.
        return point != null && LatLongIsValid(point.Latitude, point.Longitude, ZeroInvalid);
    }

    public static double degToRad(double deg) {
        return deg * Math.PI / 180.0;
    }

    public static double radToDeg(double rad) {
        rad *= 180 / Math.PI; // radians to degrees
        // Folds negative angles into 0..360, so -90 degrees becomes 270; for DistanceMeters this
        // never applies because Acos returns a non-negative angle.
        if (rad < 0)
        {
            rad = 360 + rad;
        }
        return rad;
    }

    public static bool WithinRadius(LatLong a, LatLong b, double radiusMeters)
    {
        return DistanceMeters(a, b) <= radiusMeters;
    }

    public static double DistanceKM(LatLong a, LatLong b)
    {
        return DistanceMeters(a, b) / 1000.0;
    }

    public static double DistanceMeters(LatLong a, LatLong b)
    {
        return DistanceMeters(a.Latitude, a.Longitude, b.Latitude, b.Longitude);
    }

    public static double DistanceMeters(double lat1, double lon1, double lat2, double lon2)
    {
        // Exact equality only; nearly equal points go through the full formula.
        if (lat1 == lat2 && lon1 == lon2)
        {
            return 0;
        }
        // Spherical law of cosines: the central angle comes from both latitudes and the longitude
        // difference.
        var theta = lon1 - lon2;
        // Rounding can push the cosine of a tiny arc just past 1, so it is kept in Acos's range.
        var dist = Math.Acos(Math.Clamp(Math.Sin(degToRad(lat1)) * Math.Sin(degToRad(lat2)) + Math.Cos(degToRad(lat1)) * Math.Cos(degToRad(lat2)) * Math.Cos(degToRad(theta)), -1, 1)); 
        dist = radToDeg(dist);
        // Turns degrees of arc into meters with a fixed factor rather than EarthRadius, so a
        // 1-degree arc gives 111189.57696 m.
        dist = dist * 111189.57696;
        return dist;
    }

    public static double CalcBearing(LatLong source, LatLong dest)
    {
        return CalcBearing(source.Latitude, source.Longitude,  dest.Latitude, dest.Longitude);
    }

    public static double CalcBearing(double sourceLat, double sourceLong, double destLat, double destLong)
    {
        // Zero coordinates are accepted here, unlike in LatLongIsValid. Any out-of-range value
        // returns -1, which can't be confused with a real bearing because radToDeg yields 0..360.
        if (!ValidLatitude(sourceLat) || !ValidLongitude(sourceLong) || !ValidLatitude(destLat) || !ValidLongitude(destLong))
        {
            return -1.0;
        }

        var x1 = degToRad(sourceLong);
        var x2 = degToRad(destLong);
        var y1 = degToRad(sourceLat);
        var y2 = degToRad(destLat);

        var ΔX = Math.Sin(x2 - x1) * Math.Cos(y2);
        var ΔY = Math.Cos(y1) * Math.Sin(y2) - Math.Sin(y1) * Math.Cos(y2) * Math.Cos(x2 - x1);

        // Atan2 gives -180..180 degrees and radToDeg moves it into 0..360, so a bearing of due
        // west comes out as 270.
        return radToDeg(Math.Atan2(ΔX, ΔY));
    }

    public static bool Equals(LatLong A, LatLong B, double MetersError)
    {
        ArgumentNullException.ThrowIfNull(A);
        ArgumentNullException.ThrowIfNull(B);

        // Strictly less than, so a distance exactly equal to MetersError is not equal.
        return (DistanceMeters(A, B) < MetersError);
    }

    public static LatLong? ProjectOnto(LatLong point, LatLong A, LatLong B)
    {
        // If the point is an endpoint, or A and B coincide so that there is no line, the input
        // comes back unchanged.
        if( point == A || point == B || A == B)
        {
            return point;
        }

        // Invalid endpoints, including any zero coordinate, also return the point unchanged, while
        // an invalid point returns null.
        if(!A.IsValid(true) || !B.IsValid(true))
        {
            return point;
        }

        if (!point.IsValid())
        {
            return null;
        }

        const double R = EarthRadius;
        var OtherLatRad = degToRad(A.Latitude);
        var OtherLongRad = degToRad(A.Longitude);
        var DestLatRad = degToRad(B.Latitude);
        var DestLongRad = degToRad(B.Longitude);
        var LatRad = degToRad(point.Latitude);
        var LongRad = degToRad(point.Longitude);

        // Initial bearing from A to B, in radians.
        var B_Bearing = Math.Atan2(Math.Sin(DestLongRad - OtherLongRad) * Math.Cos(DestLatRad), Math.Cos(OtherLatRad) * Math.Sin(DestLatRad) - Math.Sin(OtherLatRad) * Math.Cos(DestLatRad) * Math.Cos(DestLongRad - OtherLongRad));
        // Great-circle distance in meters from A to the point.
        var dTrue = Math.Acos(Math.Clamp(Math.Sin(OtherLatRad) * Math.Sin(LatRad) + Math.Cos(OtherLatRad) * Math.Cos(LatRad) * Math.Cos(LongRad - OtherLongRad), -1, 1)) * R;
        // dAlong is how far along the A-to-B great circle the point's foot lies: the cross-track
        // distance dCross is taken off dTrue, and a point behind A gives a negative distance.
        var P_Bearing = Math.Atan2(Math.Sin(LongRad - OtherLongRad) * Math.Cos(LatRad), Math.Cos(OtherLatRad) * Math.Sin(LatRad) - Math.Sin(OtherLatRad) * Math.Cos(LatRad) * Math.Cos(LongRad - OtherLongRad));
        // Cross-track distance; it is positive when the point lies to the right of the A-to-B
        // course.
        var dCross = Math.Asin(Math.Sin(dTrue / R) * Math.Sin(P_Bearing - B_Bearing)) * R;
        var dAlong = Math.Acos(Math.Clamp(Math.Cos(dTrue / R) / Math.Cos(dCross / R), -1, 1)) * R * Math.Sign(Math.Cos(P_Bearing - B_Bearing));

        // Moves from A along the A-to-B bearing by dAlong, so the result is the point's
        // perpendicular projection on the great circle through A and B.
        var pLat = Math.Asin(Math.Sin(OtherLatRad) * Math.Cos(dAlong / R) + Math.Cos(OtherLatRad) * Math.Sin(dAlong / R) * Math.Cos(B_Bearing));
        var pLong = OtherLongRad + Math.Atan2(Math.Sin(B_Bearing) * Math.Sin(dAlong / R) * Math.Cos(OtherLatRad), Math.Cos(dAlong / R) - Math.Sin(OtherLatRad) * Math.Sin(pLat));


        // Converts straight to degrees rather than through radToDeg, so southern and western
        // results stay negative.
        return new LatLong(pLat * 180.0 / Math.PI, pLong * 180.0 / Math.PI);
    }

    public static double MetersOffLine(LatLong point, LatLong lineStart, LatLong lineEnd)
    {
        ArgumentNullException.ThrowIfNull(point);
        ArgumentNullException.ThrowIfNull(lineStart);
        ArgumentNullException.ThrowIfNull(lineEnd);

        // A point within 1 m of either end counts as on the line.
        if (Equals(point, lineStart, 1.0) || Equals(point, lineEnd, 1.0))
        {
            return 0.0;
        }

        // Catches a zero-length segment, which would otherwise make the denominator of U zero.
        if (Equals(lineStart, lineEnd, 1.0))
        {
            return DistanceMeters(point, lineStart);
        }

        var xDiff = lineEnd.Longitude - lineStart.Longitude;
        var yDiff = lineEnd.Latitude - lineStart.Latitude;
        // U treats longitude and latitude as flat x/y: it is 0 at lineStart and 1 at lineEnd.
        // Example: start (lat 0, long 0), end (0, 10), point (1, 5) gives U = 50/100 = 0.5, foot
        // (0, 5), result about 111 km.
        var U = ((point.Longitude - lineStart.Longitude) * xDiff + (point.Latitude - lineStart.Latitude) * yDiff) / (xDiff * xDiff + yDiff * yDiff);

        // Below 0 or above 1, the foot falls outside the segment, so the nearer endpoint is
        // measured instead.
        if (U < 0)
        {
            return DistanceMeters(point, lineStart);
        }

        if (U > 1 )
        {
            return DistanceMeters(point, lineEnd);
        }

        var latlong = new LatLong(lineStart.Latitude + U * yDiff, lineStart.Longitude + U * xDiff); // intersection point
        return DistanceMeters(point, latlong);
    }
}

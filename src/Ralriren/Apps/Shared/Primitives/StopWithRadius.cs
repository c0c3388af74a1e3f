using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using Ralriren.Apps.Shared.Utilities;

namespace Ralriren.Apps.Shared.Primitives;

/// <summary>
/// A student's stop with its alert radius in metres; schoolStop is null when the school's position is
/// not known.
/// </summary>
public class StopWithRadius
{
    public Guid bsrvGuid;
    public string stopName;
    public Location stop;
    public Location schoolStop;
    public double radiusMeters;

    public Circle GetCircle()
    {
        return MAUIMapUtilities.MakeCircle(stop, Distance.FromMeters(radiusMeters));
    }
}

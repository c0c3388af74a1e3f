namespace Ralriren.Apps.Shared.Primitives;

/// <summary>
/// One student and the stops whose alert radius can be chosen.
/// </summary>
public class StudentStops
{
    public Guid studentGuid;
    public string studentName;
    public List<StopWithRadius> stops = new List<StopWithRadius>();
}

namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// The kind of user a delays subscription belongs to.
/// </summary>
public enum DelaysUserType
{
    TransportationAdmin,
    SchoolAdmin,
    Parent
}

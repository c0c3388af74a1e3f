/*
 * Holds three plain text fields: an action, a street and a distance.
 */
namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

public class WalkingDirection
{
    public string Action { get; set; }
    public string Street { get; set; }
    public string Distance { get; set; }
}

/*
 * Pairs a stored value with display text; Overlaps is true when both share a set bit.
 */
namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

public class Variation
{
    public int DatabaseValue { get; set; }
    public string DisplayValue { get; set; }

    public bool Overlaps(int otherDatabaseValue)
    {
        return (this.DatabaseValue & otherDatabaseValue) != 0;
    }
}

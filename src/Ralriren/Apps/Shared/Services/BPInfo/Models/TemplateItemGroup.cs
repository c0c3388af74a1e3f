namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// A group of a template's items, shown in SortOrder.
/// </summary>
public class TemplateItemGroup
{
    public Guid ItemGroupId { get; set; }
    public int SortOrder { get; set; }
    public List<TemplateItem> Items { get; set; } = new();

    /// <summary>
    /// Every item is valid; evaluateCondition tells whether an item's display condition holds.
    /// </summary>
    public bool IsValid(Func<string, bool> evaluateCondition)
    {
        return Items.All(item => item.IsValid(evaluateCondition));
    }
}

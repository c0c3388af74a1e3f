namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// One question of a template. Alias is the "[Name]" that display conditions of other items use,
/// and DisplayCondition shows the item only while it holds (empty: always shown).
/// </summary>
public class TemplateItem
{
    public Guid ItemId { get; set; }
    public int SortOrder { get; set; }
    public string Alias { get; set; } = "";
    public string? DisplayCondition { get; set; }
    public string Answer { get; set; } = "";
    /// <summary>
    /// The answer that makes the template's result non-operable; empty when no answer does.
    /// </summary>
    public string NonOperableAnswer { get; set; } = "";

    /// <summary>
    /// A hidden item is valid; a shown one needs an answer.
    /// </summary>
    public bool IsValid(Func<string, bool> evaluateCondition)
    {
        return !evaluateCondition(DisplayCondition) || !string.IsNullOrWhiteSpace(Answer);
    }

    public bool IsNonOperableResult()
    {
        return !string.IsNullOrEmpty(NonOperableAnswer) && Answer == NonOperableAnswer;
    }
}

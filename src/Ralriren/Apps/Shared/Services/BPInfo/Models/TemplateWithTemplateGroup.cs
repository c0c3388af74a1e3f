/*
 * Holds a template's fields together with the template group it belongs to. ToTemplate turns it
 * into a plain Template, and Equals accepts either a Template or this type. Both comparisons match
 * only on TemplateId and VersionId, so GetHashCode uses that same pair.
 */
namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

public class TemplateWithTemplateGroup
{
    public Guid TemplateId { get; set; }
    public int VersionId { get; set; }
    public string Name { get; set; }
    public string OperableLabel { get; set; }
    public string NonOperableLabel { get; set; }
    public string Description { get; set; }
    public DateTime DownloadedAt { get; set; }
    public TemplateGroup TemplateGroup { get; set; }
    /// <summary>
    /// Returns Guid.Empty if TemplateGroup has been set to null, even though the constructor starts
    /// it as a new TemplateGroup.
    /// </summary>
    public Guid TemplateGroupId => TemplateGroup?.TemplateGroupId ?? Guid.Empty;
    public List<TemplateItemGroup> Groups { get; set; }

    public TemplateWithTemplateGroup()
    {
        Name = "";
        Description = "";
        OperableLabel = "";
        NonOperableLabel = "";
        DownloadedAt = DateTime.Now;
        Groups = new List<TemplateItemGroup>();
        TemplateGroup = new TemplateGroup();
    }

    /// <summary>
    /// A null Groups becomes an empty list; otherwise the returned Template shares this same list
    /// instance. Completion, submission and pending count start unset or zero.
    /// </summary>
    public Template ToTemplate()
    {
        return new Template
        {
            TemplateId = TemplateId,
            VersionId = VersionId,
            Name = Name,
            OperableLabel = OperableLabel,
            NonOperableLabel = NonOperableLabel,
            Description = Description,
            DownloadedAt = DownloadedAt,
            Groups = Groups ?? new List<TemplateItemGroup>(),
            CompletedAt = null,
            SubmittedAt = null,
            PendingCount = 0
        };
    }

    /// <summary>
    /// Compares against a Template, or another TemplateWithTemplateGroup, by TemplateId and VersionId.
    /// </summary>
    public override bool Equals(object obj)
    {
        return (obj is Template template &&
               TemplateId == template.TemplateId &&
               VersionId == template.VersionId) ||
               (obj is TemplateWithTemplateGroup other &&
               TemplateId == other.TemplateId &&
               VersionId == other.VersionId);
    }

    /// <summary>
    /// Uses the same tuple hash as Template.GetHashCode, so a Template and this type that compare
    /// equal also hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return (TemplateId, VersionId).GetHashCode();
    }
}

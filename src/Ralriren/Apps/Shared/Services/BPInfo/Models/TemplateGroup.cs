namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// The group a template was downloaded with.
/// </summary>
public class TemplateGroup
{
    public Guid TemplateGroupId { get; set; }
}

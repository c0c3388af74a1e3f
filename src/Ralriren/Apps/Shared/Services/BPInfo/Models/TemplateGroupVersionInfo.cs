namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// Contenedor para información de grupo de templates y sus versiones.
/// </summary>
public class TemplateGroupVersionInfo
{
    /// <summary>
    /// Id del grupo de templates.
    /// </summary>
    public Guid? TemplateGroupId { get; set; }

    /// <summary>
    /// Lista de información de versiones de templates del grupo.
    /// </summary>
    public List<TemplateVersionInfo> Templates { get; set; } = new();
}

/// <summary>
/// Información de una versión específica de un template.
/// </summary>
public class TemplateVersionInfo
{
    /// <summary>
    /// Id del template.
    /// </summary>
    public Guid TemplateId { get; set; }

    /// <summary>
    /// Versión del template.
    /// </summary>
    public int VersionId { get; set; }

    /// <summary>
    /// Representación JSON del objeto template.
    /// </summary>
    public string JsonObject { get; set; } = "";
}

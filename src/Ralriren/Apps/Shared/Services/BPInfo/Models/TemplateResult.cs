namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// Representa el resultado de un template completado para envío a la API.
/// </summary>
public class TemplateResult
{
    /// <summary>
    /// Id del template al que pertenece el resultado.
    /// </summary>
    public Guid TemplateId { get; set; }

    /// <summary>
    /// Versión del template con la que se respondió.
    /// </summary>
    public int TemplateVersionId { get; set; }

    /// <summary>
    /// Id único del dispositivo que creó el resultado.
    /// </summary>
    public string DeviceID { get; set; }

    /// <summary>
    /// Indica si el resultado es operable (true) o no operable (false).
    /// </summary>
    public bool IsOperable { get; set; }

    /// <summary>
    /// Fecha y hora de creación del resultado.
    /// </summary>
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Lista de respuestas de items del template.
    /// </summary>
    public List<TemplateResultItem> ResultItems { get; set; }

    /// <summary>
    /// A new result counts as operable until marked otherwise. An empty Guid and version 0 mean no
    /// template has been assigned yet.
    /// </summary>
    public TemplateResult()
    {
        TemplateId = Guid.Empty;
        TemplateVersionId = 0;
        IsOperable = true;
        DeviceID = "";
        ResultItems = new List<TemplateResultItem>();
    }
}

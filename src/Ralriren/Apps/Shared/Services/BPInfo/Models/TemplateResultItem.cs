namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// Representa la respuesta de un item individual dentro de un resultado de template.
/// </summary>
public class TemplateResultItem
{
    /// <summary>
    /// Id del item del template al que corresponde esta respuesta.
    /// </summary>
    public Guid ItemId { get; set; }

    /// <summary>
    /// Valor de la respuesta del item.
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// Notas adicionales del item.
    /// </summary>
    public string Notes { get; set; }

    /// <summary>
    /// Ubicación Catastral relacionada de la respuesta del item.
    /// </summary>
    public string Location { get; set; }
    /// <summary>
    /// Every text field starts empty, so an unanswered item is sent as empty strings rather than
    /// nulls.
    /// </summary>
    public TemplateResultItem()
    {
        ItemId = Guid.Empty;
        Value = "";
        Notes = "";
        Location = "";
    }
}

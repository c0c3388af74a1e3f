using System.Text.RegularExpressions;
using Ralriren.Apps.Shared.Services.Utilities;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// Representa un template guardado en la base de datos local.
/// </summary>
public partial class Template
{
    /// <summary>
    /// El identificador único de este template.
    /// </summary>
    public Guid TemplateId { get; set; }

    /// <summary>
    /// Version of the template
    /// </summary>
    public int VersionId { get; set; }

    /// <summary>
    /// El nombre de este template.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Etiqueta para resultado operable del template.
    /// </summary>
    public string OperableLabel { get; set; }

    /// <summary>
    /// Etiqueta para resultado no operable del template.
    /// </summary>
    public string NonOperableLabel { get; set; }

    /// <summary>
    /// Descripcion del template
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Cuando se descargo este template.
    /// </summary>
    public DateTime DownloadedAt { get; set; }

    /// <summary>
    /// La lista de grupos que contiene este template.
    /// </summary>
    public List<TemplateItemGroup> Groups { get; set; }

    /// <summary>
    /// Grupos ordenados por SortOrder para navegación.
    /// </summary>
    public List<TemplateItemGroup> OrderedGroups => Groups.OrderBy(g => g.SortOrder).ToList();

    /// <summary>
    /// Fecha y hora en que se completó este template.
    /// Se establece cuando todos los grupos son válidos y el usuario presiona Finalizar.
    /// </summary>
    public DateTime? CompletedAt { get; set; }

    /// <summary>
    /// Fecha y hora en que este template fue enviado a la API.
    /// </summary>
    public DateTime? SubmittedAt { get; set; }

    /// <summary>
    /// Cantidad de respuestas en cola pendientes de envío para este template.
    /// </summary>
    public int PendingCount { get; set; }

    /// <summary>
    /// Every text property starts as an empty string and Groups as an empty list, so callers can
    /// read or enumerate them without null checks. DownloadedAt defaults to local time at
    /// construction.
    /// </summary>
    public Template()
    {
        Name = "";
        Description = "";
        OperableLabel = "";
        NonOperableLabel = "";
        DownloadedAt = DateTime.Now;
        Groups = new List<TemplateItemGroup>();
    }

    /// <summary>
    /// Two templates are equal only when both TemplateId and VersionId match; other fields, answers
    /// included, are ignored. A new version of the same template is a different object for equality
    /// and hashing.
    /// </summary>
    public override bool Equals(System.Object? obj)
    {
        if (obj == null || !(obj is Template))
        {
            return false;
        }
        Template objAsTemplate = obj as Template;
        return TemplateId == objAsTemplate.TemplateId && VersionId == objAsTemplate.VersionId;
    }

    /// <summary>
    /// Hashes the same pair Equals compares, so equal templates fall in the same hash bucket.
    /// </summary>
    public override int GetHashCode()
    {
        return (this.TemplateId, this.VersionId).GetHashCode();
    }


    /// <summary>
    /// Actualiza la respuesta de un item en el template actual.
    /// </summary>
    /// <param name="groupId">El ID del grupo al que pertenece el item.</param>
    /// <param name="itemId">El ID del item a actualizar.</param>
    /// <param name="value">El nuevo valor de respuesta para el item.</param>
    /// <returns>True si se actualizó exitosamente, false si no se encontró el grupo o el item.</returns>
    public bool SetAnswer(Guid groupId, Guid itemId, string value)
    {
        // Returns false instead of throwing when the group or item is missing. The group must
        // match the item's parent; an item looked up in the wrong group is not found. Only the
        // first match of each Id is updated.
        var group = Groups.FirstOrDefault(g => g.ItemGroupId == groupId);

        if (group != null)
        {
            var item = group.Items.FirstOrDefault(i => i.ItemId == itemId);

            if (item != null)
            {
                item.Answer = value;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Verifica si todos los grupos e items del template son válidos.
    /// Los items ocultos se consideran válidos.
    /// </summary>
    /// <returns>True si todos los grupos e items son válidos.</returns>
    public bool IsValid()
    {
        // Hands this template's condition evaluator to each item, so visibility depends on answers
        // anywhere in the template, not just in the item's own group.
        Func<string, bool> evaluator = EvaluateDisplayCondition;
        return Groups.SelectMany(g => g.Items).All(item => item.IsValid(evaluator));
    }

    /// <summary>
    /// Verifica si un grupo específico tiene todos sus items válidos.
    /// Los items ocultos se consideran válidos.
    /// </summary>
    /// <param name="group">El grupo a validar.</param>
    /// <returns>True si todos los items del grupo son válidos.</returns>
    public bool IsGroupValid(TemplateItemGroup group)
    {
        Func<string, bool> evaluator = EvaluateDisplayCondition;
        return group.IsValid(evaluator);
    }

    /// <summary>
    /// Verifica si el template tiene un resultado no operable.
    /// </summary>
    /// <returns>True si hay al menos un item con resultado No Operable.</returns>
    public bool IsNonOperable()
    {
        // One non-operable item anywhere makes the whole template non-operable. Item visibility is
        // not checked here.
        return this.Groups.SelectMany(g => g.Items).Any(item => item.IsNonOperableResult());
    }

    /// <summary>
    /// Obtiene el siguiente item según el orden de navegación con su grupo padre.
    /// Itera en orden de SortOrder de grupos e items, omitiendo items ocultos.
    /// </summary>
    /// <param name="currentItemId">El ID del item actual.</param>
    /// <returns>El siguiente item con su grupo, o null si no hay más items visibles.</returns>
    public (TemplateItemGroup Group, TemplateItem Item)? GetNextItemWithGroup(Guid currentItemId)
    {
        // Groups and items are sorted on every call, so navigation follows SortOrder rather than
        // list order. If currentItemId is in no group, the result is null.
        var orderedGroups = Groups.OrderBy(g => g.SortOrder).ToList();

        for (int i = 0; i < orderedGroups.Count; i++)
        {
            var group = orderedGroups[i];
            var items = group.Items.OrderBy(item => item.SortOrder).ToList();

            for (int j = 0; j < items.Count; j++)
            {
                if (items[j].ItemId == currentItemId)
                {
                    // Buscar siguiente item visible en este grupo
                    for (int k = j + 1; k < items.Count; k++)
                    {
                        var nextItem = items[k];
                        if (EvaluateDisplayCondition(nextItem.DisplayCondition))
                        {
                            return (group, nextItem);
                        }
                    }

                    // Buscar siguiente item visible en grupos siguientes
                    for (int nextGroupIndex = i + 1; nextGroupIndex < orderedGroups.Count; nextGroupIndex++)
                    {
                        var nextGroup = orderedGroups[nextGroupIndex];
                        var nextGroupItems = nextGroup.Items.OrderBy(item => item.SortOrder).ToList();

                        foreach (var item in nextGroupItems)
                        {
                            if (EvaluateDisplayCondition(item.DisplayCondition))
                            {
                                return (nextGroup, item);
                            }
                        }
                    }

                    // Reached when the current item is the last visible one. Null marks the end of
                    // navigation.
                    return null;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Obtiene el item anterior según el orden de navegación con su grupo padre.
    /// Itera en orden descendente de SortOrder de grupos e items, omitiendo items ocultos.
    /// </summary>
    /// <param name="currentItemId">El ID del item actual.</param>
    /// <returns>El item anterior con su grupo, o null si no hay más items visibles.</returns>
    public (TemplateItemGroup Group, TemplateItem Item)? GetPreviousItemWithGroup(Guid currentItemId)
    {
        // Mirrors GetNextItemWithGroup. Within the current group it walks the ascending list
        // backwards. In earlier groups it uses a descending sort instead, so the last visible item
        // of a group is found first.
        var orderedGroups = Groups.OrderBy(g => g.SortOrder).ToList();

        for (int i = 0; i < orderedGroups.Count; i++)
        {
            var group = orderedGroups[i];
            var items = group.Items.OrderBy(item => item.SortOrder).ToList();

            for (int j = 0; j < items.Count; j++)
            {
                if (items[j].ItemId == currentItemId)
                {
                    // Buscar item visible anterior en este grupo
                    for (int k = j - 1; k >= 0; k--)
                    {
                        var prevItem = items[k];
                        if (EvaluateDisplayCondition(prevItem.DisplayCondition))
                        {
                            return (group, prevItem);
                        }
                    }

                    // Buscar item visible anterior en grupos previos
                    for (int prevGroupIndex = i - 1; prevGroupIndex >= 0; prevGroupIndex--)
                    {
                        var prevGroup = orderedGroups[prevGroupIndex];
                        var prevGroupItems = prevGroup.Items.OrderByDescending(item => item.SortOrder).ToList();

                        foreach (var item in prevGroupItems)
                        {
                            if (EvaluateDisplayCondition(item.DisplayCondition))
                            {
                                return (prevGroup, item);
                            }
                        }
                    }

                    return null;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Evalúa una condición de visualización comparando el valor de un item con un valor especificado.
    /// </summary>
    /// <param name="condition">Condición en formato: [Alias] operador 'valor' donde [Alias] es el item a evaluar y 'valor' es el valor esperado</param>
    /// <returns>True si la comparación se cumple, false si no o si hay error en el formato</returns>
    public bool EvaluateDisplayCondition(string? condition)
    {
        // An empty or missing condition means the item is always shown.
        if (string.IsNullOrWhiteSpace(condition))
            return true;

        // Usar regex para parsear: [Alias] operador 'valor'
        var regex = TemplateConditionRegex(); // Captura: Alias, operador, valor
        var match = regex.Match(condition);

        // Text that does not match the [Alias] operator 'value' pattern hides the item instead of
        // throwing.
        if (!match.Success || match.Groups.Count != 4)
            return false; // Expresión no válida

        var alias = match.Groups[1].Value;
        var operator_sign = match.Groups[2].Value;
        var expectedValue = match.Groups[3].Value;

        // Buscar el item con ese alias
        var item = this.Groups
            .SelectMany(g => g.Items)
            .FirstOrDefault(i => i.Alias == $"[{alias}]");

        if (item == null)
            return false; // Item no encontrado

        var actualValue = item.Answer;

        // Equality operators compare the raw answer text exactly, including case. Ordering
        // operators are delegated to ValueParser.CompareValues. An unknown operator hides the
        // item.
        return operator_sign switch
        {
            "==" => actualValue == expectedValue,
            "!=" => actualValue != expectedValue,
            ">" => ValueParser.CompareValues(actualValue, expectedValue) > 0,
            "<" => ValueParser.CompareValues(actualValue, expectedValue) < 0,
            ">=" => ValueParser.CompareValues(actualValue, expectedValue) >= 0,
            "<=" => ValueParser.CompareValues(actualValue, expectedValue) <= 0,
            _ => false // Operador no reconocido
        };
    }

    /// <summary>
    /// Limpia en cascada las respuestas de los items que tienen sus condiciones de visualización
    /// evaluando falso después de un cambio en el template. Se repite hasta que
    /// no queden items que limpiar, manejando dependencias en cadena.
    /// </summary>
    public void ClearHiddenAnswers(Func<string, bool> evaluateCondition)
    {
        // Visibility is computed once before the loop. Clearing an answer can hide items that
        // depend on it, so the set is recalculated after each pass.
        var allOrderedItems = this.OrderedGroups.SelectMany(g => g.Items).ToList();
        var visibleItemIds = new HashSet<Guid>(
            allOrderedItems
                .Where(item => evaluateCondition(item.DisplayCondition))
                .Select(item => item.ItemId));

        bool changed;

        // Repeats until a pass clears nothing. Example: if B depends on A and C depends on B,
        // hiding A clears B in one pass, and the next pass clears C. The loop ends because answers
        // are only ever emptied, never set.
        do
        {
            changed = false;

            foreach (var item in allOrderedItems)
            {
                if (!visibleItemIds.Contains(item.ItemId) && !string.IsNullOrWhiteSpace(item.Answer))
                {
                    item.Answer = string.Empty;
                    changed = true;
                }
            }

            // Recalcular visibilidad incluyendo items ya limpiados
            visibleItemIds = new HashSet<Guid>(
                allOrderedItems
                    .Where(item => evaluateCondition(item.DisplayCondition))
                    .Select(item => item.ItemId));
        }
        while (changed);
    }

    /// <summary>
    /// Lazy captures take the shortest alias and value. The two-character operators are listed
    /// before "&gt;" and "&lt;" so that "&gt;=" is not read as "&gt;" followed by "=".
    /// </summary>
    [GeneratedRegex(@"\[(.+?)\]\s*(==|!=|>=|<=|>|<)\s*'(.+?)'")]
    private static partial Regex TemplateConditionRegex();
}

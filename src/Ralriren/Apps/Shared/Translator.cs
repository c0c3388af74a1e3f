using System.Globalization;
using Ralriren.Apps.Shared.Translation;

namespace Ralriren.Apps.Shared;

/// <summary>
/// The language the texts are shown in, and every text looked up so far in each language.
/// </summary>
public static class Translator
{
    public static Language Language { get; set; } = Language.English;

    public static TranslationDictionary Dictionary { get; } = new TranslationDictionary();

    /// <summary>
    /// "fr..." picks French, "es..." Spanish, anything else English.
    /// </summary>
    public static void SetLanguageId(string languageId)
    {
        string id = (languageId ?? "").Trim().ToLowerInvariant();
        if (id.StartsWith("fr"))
            Language = Language.French;
        else if (id.StartsWith("es"))
            Language = Language.Spanish;
        else
            Language = Language.English;
    }

    /// <summary>
    /// The device's language as "en", "fr" or "es"; any other language gives "en".
    /// </summary>
    public static string GetDefaultLanguageId()
    {
        string id = CultureInfo.CurrentUICulture.Name.ToLowerInvariant();
        if (id.StartsWith("fr"))
            return "fr";
        if (id.StartsWith("es"))
            return "es";
        return "en";
    }

    /// <summary>
    /// The French text when French is chosen and the text is given, otherwise the English one.
    /// </summary>
    public static string Lookup(string english, string french)
    {
        return Localization.Translations.ChooseTranslation(null, english, french);
    }
}

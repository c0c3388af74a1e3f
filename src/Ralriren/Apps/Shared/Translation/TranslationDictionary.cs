using System.Text;

namespace Ralriren.Apps.Shared.Translation;

/// <summary>
/// Each text key with its English, French and Spanish text.
/// </summary>
public class TranslationDictionary
{
    private readonly object entriesLock = new();

    public Dictionary<string, string> English { get; } = new();
    public Dictionary<string, string> French { get; } = new();
    public Dictionary<string, string> Spanish { get; } = new();

    public bool ContainsKey(string key)
    {
        lock (entriesLock)
        {
            return English.ContainsKey(key);
        }
    }

    /// <summary>
    /// A key added again replaces its texts.
    /// </summary>
    public void Add(string key, string english, string french, string spanish)
    {
        lock (entriesLock)
        {
            English[key] = english;
            French[key] = french;
            Spanish[key] = spanish;
        }
    }

    /// <summary>
    /// One line per key, sorted by key, after a header line: Key,English,French,Spanish.
    /// </summary>
    public string ToCSVString()
    {
        var csv = new StringBuilder();
        csv.AppendLine("Key,English,French,Spanish");
        lock (entriesLock)
        {
            foreach (string key in English.Keys.OrderBy(k => k, StringComparer.Ordinal))
            {
                csv.AppendLine(string.Join(",", Quote(key), Quote(English[key]), Quote(French[key]), Quote(Spanish[key])));
            }
        }
        return csv.ToString();
    }

    private static string Quote(string value)
    {
        return "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
    }
}

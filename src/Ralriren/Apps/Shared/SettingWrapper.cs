using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Ralriren.Apps.Shared.Logging;

namespace Ralriren.Apps.Shared;

/// <summary>
/// One app setting kept in the phone's preferences under a key, with the value it has until it is
/// first set. bool, int and string values are stored as they are; any other type (Guid, enums,
/// classes) is stored as JSON text.
/// </summary>
public class SettingWrapper<T>
{
    private readonly string key;
    private readonly T defaultValue;

    public SettingWrapper(string key, T defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public T Value
    {
        get
        {
            try
            {
                if (!Preferences.Default.ContainsKey(key))
                    return defaultValue;

                if (StoredAsIs)
                    return Preferences.Default.Get(key, defaultValue);

                string json = Preferences.Default.Get<string>(key, null);
                return json == null ? defaultValue : JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                Logger.Error("SettingWrapper " + key, ex);
                return defaultValue;
            }
        }
        set
        {
            // A null value removes the setting, so it reads as its default again.
            if (value == null)
                Preferences.Default.Remove(key);
            else if (StoredAsIs)
                Preferences.Default.Set(key, value);
            else
                Preferences.Default.Set(key, JsonConvert.SerializeObject(value));
        }
    }

    public void Set(T value)
    {
        Value = value;
    }

    /// <summary>
    /// Whether the setting has been stored, even with its default value.
    /// </summary>
    public bool IsSet => Preferences.Default.ContainsKey(key);

    /// <summary>
    /// Whether the setting has been stored and its value is not null.
    /// </summary>
    public bool HasValue => IsSet && Value != null;

    public static implicit operator T(SettingWrapper<T> setting)
    {
        return setting.Value;
    }

    /// <summary>
    /// The value's text; a null value gives "".
    /// </summary>
    public override string ToString()
    {
        return Value?.ToString() ?? "";
    }

    /// <summary>
    /// The value of a SettingWrapper of any type; anything else is returned as it is.
    /// </summary>
    public static object SimplifySettingWrapper(object setting)
    {
        Type type = setting?.GetType();
        if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(SettingWrapper<>))
            return type.GetProperty(nameof(Value))!.GetValue(setting);
        return setting;
    }

    private static bool StoredAsIs => typeof(T) == typeof(bool) || typeof(T) == typeof(int) || typeof(T) == typeof(string);
}

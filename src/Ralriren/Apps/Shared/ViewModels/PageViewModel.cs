using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ralriren.Apps.Shared.ViewModels;

/// <summary>
/// Base of the page view models: bindable properties kept by name, and a busy state that lasts
/// while any command started with StartCommand has not ended (commands nest).
/// </summary>
public abstract class PageViewModel : INotifyPropertyChanged
{
    private readonly Dictionary<string, object> values = new();
    private int runningCommands;

    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsBusy
    {
        get => Get<bool>();
        set => Set(value);
    }

    public string ErrorMsg
    {
        get => Get<string>();
        set => Set(value);
    }

    /// <summary>
    /// The value stored under the property's name, or the type's default when none is.
    /// </summary>
    protected T Get<T>([CallerMemberName] string name = null)
    {
        lock (values)
        {
            return values.TryGetValue(name, out object value) && value is T typed ? typed : default;
        }
    }

    /// <summary>
    /// Untyped form for bool and string properties: the stored value, or the default of the calling
    /// property's type when none is stored.
    /// </summary>
    protected dynamic Get([CallerMemberName] string name = null)
    {
        lock (values)
        {
            if (values.TryGetValue(name, out object value) && value != null)
                return value;
        }
        Type type = GetType().GetProperty(name)?.PropertyType;
        return type != null && type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    /// <summary>
    /// Stores the value under the property's name and, when it changed, raises PropertyChanged for
    /// it and for each name in alsoNotify.
    /// </summary>
    protected void Set<T>(T value, [CallerMemberName] string name = null, params string[] alsoNotify)
    {
        lock (values)
        {
            if (values.TryGetValue(name, out object old) && Equals(old, value))
                return;
            values[name] = value;
        }

        OnPropertyChanged(name);
        foreach (string other in alsoNotify)
            OnPropertyChanged(other);
    }

    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Marks the page busy until the matching EndCommand.
    /// </summary>
    public void StartCommand()
    {
        if (Interlocked.Increment(ref runningCommands) == 1)
            IsBusy = true;
    }

    /// <summary>
    /// Ends one StartCommand; the page stops being busy when the outermost one ends.
    /// </summary>
    public void EndCommand()
    {
        if (Interlocked.Decrement(ref runningCommands) <= 0)
        {
            Interlocked.Exchange(ref runningCommands, 0);
            IsBusy = false;
        }
    }

    /// <summary>
    /// StartCommand, then lets the page draw its busy cover, which takes the taps, before the
    /// command goes on.
    /// </summary>
    public async Task StartCommandAndBlockInput()
    {
        StartCommand();
        await Task.Yield();
    }
}

// Stands in for the phone: its single UI thread (a SynchronizationContext loop), MAUI's IDispatcher on it and a ticker for animations.
using System.Collections.Concurrent;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Dispatching;

namespace PhoneStandIn;

/// <summary>The phone's UI thread: runs posted work one item at a time, in order.</summary>
public sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<(SendOrPostCallback Work, object? State)> queue = new();
    readonly Thread thread;
    int pending;

    /// <summary>An exception that escaped the app's code on the UI thread (a phone would crash).</summary>
    public event Action<Exception>? Crashed;

    /// <summary>Called when the queue runs empty.</summary>
    public event Action? Idled;

    public UiThread()
    {
        thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    public bool IsUiThread => Thread.CurrentThread == thread;

    /// <summary>Nothing queued and nothing running.</summary>
    public bool Idle => Volatile.Read(ref pending) == 0;

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var (work, state) in queue.GetConsumingEnumerable())
        {
            try
            {
                work(state);
                if (queue.Count == 0)
                    Idled?.Invoke();
            }
            catch (Exception e)
            {
                Crashed?.Invoke(e);
            }
            finally
            {
                Interlocked.Decrement(ref pending);
            }
        }
    }

    public override void Post(SendOrPostCallback d, object? state)
    {
        Interlocked.Increment(ref pending);
        queue.Add((d, state));
    }

    public override void Send(SendOrPostCallback d, object? state) => Invoke(() => d(state));

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs f on the UI thread and waits for its result.</summary>
    public T Invoke<T>(Func<T> f)
    {
        if (IsUiThread)
            return f();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(_ =>
        {
            try { done.SetResult(f()); }
            catch (Exception e) { done.SetException(e); }
        }, null);
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action a) => Invoke<object?>(() => { a(); return null; });

    // IDispatcher
    public bool IsDispatchRequired => !IsUiThread;

    public bool Dispatch(Action action)
    {
        Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new UiTimer(this);

    // IDispatcherProvider: like a phone, only the UI thread has a dispatcher.
    public IDispatcher? GetForCurrentThread() => IsUiThread ? this : null;

    sealed class UiTimer : IDispatcherTimer
    {
        readonly UiThread ui;
        Timer? timer;

        public UiTimer(UiThread ui) { this.ui = ui; }

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            if (timer != null)
                return;
            var t = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
            timer = new Timer(_ => ui.Dispatch(Fire), null, t, IsRepeating ? t : Timeout.InfiniteTimeSpan);
        }

        void Fire()
        {
            if (timer == null)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}

/// <summary>The display's frame clock: animation frames run on the UI thread, as on a phone.</summary>
sealed class UiTicker : ITicker
{
    readonly UiThread ui;
    Timer? timer;
    int queued;

    public UiTicker(UiThread ui) { this.ui = ui; }

    /// <summary>How many animations clocks are running (the screen is still moving).</summary>
    public static int Running;

    public bool IsRunning => timer != null;
    public bool SystemEnabled => true;
    public int MaxFps { get; set; } = 60;
    public Action? Fire { get; set; }

    public void Start()
    {
        if (timer == null)
            Interlocked.Increment(ref Running);
        timer ??= new Timer(_ =>
        {
            // one frame in the queue at a time
            if (Interlocked.Exchange(ref queued, 1) == 0)
                ui.Dispatch(() => { queued = 0; if (timer != null) Fire?.Invoke(); });
        }, null, 0, 1000 / MaxFps);
    }

    public void Stop()
    {
        if (timer != null)
            Interlocked.Decrement(ref Running);
        timer?.Dispose();
        timer = null;
    }
}

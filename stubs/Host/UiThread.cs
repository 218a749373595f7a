// The host stand-in: the phone's part (platform services, window, renderer-like content creation, text screen),
// used to run and test the app without a device. This file: the phone's UI thread — one thread running a work
// queue, a SynchronizationContext posting to it, MAUI's IDispatcher/IDispatcherProvider/IDispatcherTimer over it,
// and the bookkeeping that tells when the app has settled (no queued work, no pending one-shot delays, no HTTP
// request in flight, for a quiet period).
using System.Diagnostics;
using System.Diagnostics.Metrics;
using Microsoft.Maui.Dispatching;

namespace selmeRex.Stubs.Host;

/// <summary>The single UI thread of the phone: runs queued work in order, one item at a time.</summary>
public sealed class UiThread : IDisposable
{
    readonly object _gate = new();
    readonly Queue<(Action Work, bool IsTimerTick)> _queue = new();
    readonly Thread _thread;
    readonly Stopwatch _clock = Stopwatch.StartNew();
    bool _stopped;
    bool _busy;
    int _pendingDelayed;
    long _lastActivityMs;

    /// <summary>Called (on the UI thread) with any exception the app's queued work throws.</summary>
    public Action<Exception> UnhandledException { get; set; }

    public UiThread(string name = "phone-ui")
    {
        SyncContext = new UiSynchronizationContext(this);
        Dispatcher = new HostDispatcher(this);
        _thread = new Thread(Loop) { Name = name, IsBackground = true };
        _thread.Start();
    }

    public UiSynchronizationContext SyncContext { get; }

    public HostDispatcher Dispatcher { get; }

    public Thread Thread => _thread;

    public bool IsCurrent => Thread.CurrentThread == _thread;

    /// <summary>Milliseconds since the host started (the clock the settle logic uses).</summary>
    public long Now => _clock.ElapsedMilliseconds;

    /// <summary>When the last piece of work that is not a recurring timer tick was queued or ran.</summary>
    public long LastActivity => Interlocked.Read(ref _lastActivityMs);

    public void MarkActivity() => Interlocked.Exchange(ref _lastActivityMs, Now);

    /// <summary>Queued work, running work, pending one-shot delays (DispatchDelayed, single-shot timers).</summary>
    public (int Queued, bool Busy, int PendingDelayed) State
    {
        get { lock (_gate) return (_queue.Count(q => !q.IsTimerTick), _busy, _pendingDelayed); }
    }

    /// <summary>Async void methods started on the UI thread and not finished yet (SynchronizationContext operations).</summary>
    public int OpenAsyncOperations => SyncContext.OpenOperations;

    public void Post(Action work) => Enqueue(work, false);

    internal void PostTick(Action work) => Enqueue(work, true);

    void Enqueue(Action work, bool isTimerTick)
    {
        lock (_gate)
        {
            if (_stopped)
                return;
            _queue.Enqueue((work, isTimerTick));
            if (!isTimerTick)
                MarkActivity();
            Monitor.Pulse(_gate);
        }
    }

    /// <summary>Runs the work after the delay; counts as pending work until it has run.</summary>
    public void PostDelayed(TimeSpan delay, Action work)
    {
        lock (_gate) _pendingDelayed++;
        Timer timer = null;
        timer = new Timer(_ =>
        {
            timer?.Dispose();
            Enqueue(() => { try { work(); } finally { EndDelayed(); } }, false);
        });
        timer.Change(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, Timeout.InfiniteTimeSpan);
    }

    internal void BeginDelayed() { lock (_gate) _pendingDelayed++; }

    internal void EndDelayed() { lock (_gate) if (_pendingDelayed > 0) _pendingDelayed--; MarkActivity(); }

    /// <summary>Runs the function on the UI thread and waits for it (inline when already on it).</summary>
    public T Invoke<T>(Func<T> func, TimeSpan? timeout = null, bool countsAsActivity = true)
    {
        if (IsCurrent)
            return func();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Action work = () =>
        {
            try { done.SetResult(func()); }
            catch (Exception ex) { done.SetException(ex); }
        };
        if (countsAsActivity)
            Post(work);
        else
            Enqueue(work, true);
        if (!((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(timeout ?? Timeout.InfiniteTimeSpan))
            throw new TimeoutException($"the UI thread did not run the work within {timeout?.TotalSeconds:0} s (blocked?)");
        return done.Task.GetAwaiter().GetResult(); // rethrows the work's own exception
    }

    public void Invoke(Action action, TimeSpan? timeout = null, bool countsAsActivity = true) =>
        Invoke<object>(() => { action(); return null; }, timeout, countsAsActivity);

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(SyncContext);
        while (true)
        {
            (Action Work, bool IsTimerTick) item;
            lock (_gate)
            {
                while (_queue.Count == 0 && !_stopped)
                    Monitor.Wait(_gate);
                if (_stopped)
                    return;
                item = _queue.Dequeue();
                _busy = !item.IsTimerTick;
            }
            try
            {
                item.Work();
            }
            catch (Exception ex)
            {
                try { UnhandledException?.Invoke(ex); } catch { }
            }
            finally
            {
                lock (_gate)
                {
                    if (_busy)
                        MarkActivity();
                    _busy = false;
                }
            }
        }
    }

    public void Dispose()
    {
        lock (_gate)
        {
            _stopped = true;
            Monitor.PulseAll(_gate);
        }
    }
}

/// <summary>Posts continuations (await on the UI thread) to the UI thread's queue, like the phone's main looper.</summary>
public sealed class UiSynchronizationContext : SynchronizationContext
{
    readonly UiThread _ui;
    int _open;

    public UiSynchronizationContext(UiThread ui) => _ui = ui;

    public int OpenOperations => Volatile.Read(ref _open);

    public override void Post(SendOrPostCallback d, object state) => _ui.Post(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => _ui.Invoke(() => d(state));

    public override void OperationStarted() => Interlocked.Increment(ref _open);

    public override void OperationCompleted() => Interlocked.Decrement(ref _open);

    public override SynchronizationContext CreateCopy() => this;
}

/// <summary>MAUI's dispatcher over the phone's UI thread.</summary>
public sealed class HostDispatcher : IDispatcher
{
    readonly UiThread _ui;

    public HostDispatcher(UiThread ui) => _ui = ui;

    public bool IsDispatchRequired => !_ui.IsCurrent;

    public bool Dispatch(Action action)
    {
        _ui.Post(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ui.PostDelayed(delay, action);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new HostDispatcherTimer(_ui);
}

/// <summary>
/// Set once per process with DispatcherProvider.SetCurrent; forwards to the dispatcher of the running host
/// (so a later PhoneHost in the same process gets its own UI thread). Every thread gets the UI dispatcher,
/// as MAUI elements created off the UI thread still belong to it.
/// </summary>
public sealed class HostDispatcherProvider : IDispatcherProvider
{
    public static HostDispatcherProvider Instance { get; } = new();

    public HostDispatcher Target { get; set; }

    public IDispatcher GetForCurrentThread() => Target;
}

/// <summary>A dispatcher timer: ticks run on the UI thread; recurring ticks do not count as work when settling.</summary>
public sealed class HostDispatcherTimer : IDispatcherTimer
{
    readonly UiThread _ui;
    readonly object _gate = new();
    Timer _timer;
    bool _tickQueued;
    bool _oneShotPending;
    int _generation;

    public HostDispatcherTimer(UiThread ui) => _ui = ui;

    public TimeSpan Interval { get; set; } = TimeSpan.FromMilliseconds(1);

    public bool IsRepeating { get; set; } = true;

    public bool IsRunning { get; private set; }

    public event EventHandler Tick;

    public void Start()
    {
        lock (_gate)
        {
            StopCore();
            IsRunning = true;
            var generation = ++_generation;
            var period = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
            if (!IsRepeating)
            {
                _oneShotPending = true;
                _ui.BeginDelayed();
            }
            _timer = new Timer(_ => Fire(generation), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
        }
    }

    void Fire(int generation)
    {
        lock (_gate)
        {
            if (generation != _generation || !IsRunning || _tickQueued)
                return;
            _tickQueued = true;
        }
        Action work = () =>
        {
            bool repeating;
            lock (_gate)
            {
                _tickQueued = false;
                if (generation != _generation || !IsRunning)
                    return;
                repeating = IsRepeating;
                if (!repeating)
                {
                    IsRunning = false;
                    EndOneShot();
                }
            }
            Tick?.Invoke(this, EventArgs.Empty);
        };
        if (IsRepeating)
            _ui.PostTick(work);
        else
            _ui.Post(work);
    }

    void EndOneShot()
    {
        if (_oneShotPending)
        {
            _oneShotPending = false;
            _ui.EndDelayed();
        }
    }

    public void Stop()
    {
        lock (_gate)
        {
            StopCore();
            _generation++;
        }
    }

    void StopCore()
    {
        IsRunning = false;
        _timer?.Dispose();
        _timer = null;
        EndOneShot();
    }
}

/// <summary>Counts HTTP requests in flight (System.Net.Http's http.client.active_requests), as pending work.</summary>
public sealed class HttpActivity : IDisposable
{
    readonly MeterListener _listener = new();
    long _active;

    public HttpActivity()
    {
        _listener.InstrumentPublished = (instrument, listener) =>
        {
            if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                listener.EnableMeasurementEvents(instrument);
        };
        _listener.SetMeasurementEventCallback<long>((_, value, _, _) => Interlocked.Add(ref _active, value));
        _listener.Start();
    }

    public long ActiveRequests => Math.Max(0, Interlocked.Read(ref _active));

    public void Dispose() => _listener.Dispose();
}

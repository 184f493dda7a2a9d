// Stands in for the phone's main thread: one loop thread with its own SynchronizationContext and
// MAUI dispatcher, so bindings, awaits and MainThread calls all come back to it. An exception that
// reaches the loop is printed and the app goes on, as a crash report would be.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace PELRAFEN.Device;

public sealed class Bucle : SynchronizationContext, IDisposable
{
    private readonly BlockingCollection<Action> _cola = new();
    private readonly Thread _hilo;
    private int _pendientes;

    public Bucle()
    {
        _hilo = new Thread(Correr) { IsBackground = true, Name = "main" };
        _hilo.Start();
    }

    public bool EsHiloPrincipal => Thread.CurrentThread == _hilo;
    public bool Ocioso => Volatile.Read(ref _pendientes) == 0;
    public event Action<Exception>? Error;

    public override void Post(SendOrPostCallback d, object? state) => Encolar(() => d(state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (EsHiloPrincipal) d(state);
        else Ejecutar(() => d(state)).GetAwaiter().GetResult();
    }

    public override SynchronizationContext CreateCopy() => this;

    public void Encolar(Action accion)
    {
        // Once the app is closed its leftovers have nowhere to run, as on a phone.
        if (_cola.IsAddingCompleted) return;
        Interlocked.Increment(ref _pendientes);
        try { _cola.Add(accion); }
        catch (InvalidOperationException) { Interlocked.Decrement(ref _pendientes); }
    }

    public Task Ejecutar(Action accion) => Ejecutar(() => { accion(); return true; });

    public Task<T> Ejecutar<T>(Func<T> funcion)
    {
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Encolar(() =>
        {
            try { tcs.SetResult(funcion()); }
            catch (Exception ex) { tcs.SetException(ex); }
        });
        return tcs.Task;
    }

    public Task<T> Ejecutar<T>(Func<Task<T>> funcion)
    {
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Encolar(async () =>
        {
            try { tcs.SetResult(await funcion()); }
            catch (Exception ex) { tcs.SetException(ex); }
        });
        return tcs.Task;
    }

    private void Correr()
    {
        SetSynchronizationContext(this);
        foreach (var accion in _cola.GetConsumingEnumerable())
        {
            try { accion(); }
            catch (Exception ex) { Error?.Invoke(ex); }
            finally { Interlocked.Decrement(ref _pendientes); }
        }
    }

    public void Dispose() => _cola.CompleteAdding();
}

/// <summary>MAUI's dispatcher over the loop.</summary>
public sealed class Despachador : IDispatcher, IDispatcherProvider
{
    private readonly Bucle _bucle;

    public Despachador(Bucle bucle) => _bucle = bucle;

    public bool IsDispatchRequired => !_bucle.EsHiloPrincipal;

    public bool Dispatch(Action action)
    {
        _bucle.Encolar(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => _bucle.Encolar(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Temporizador(_bucle);

    /// <summary>
    /// Returns this dispatcher on any thread. MAUI gives null on a thread that has no dispatcher.
    /// </summary>
    public IDispatcher? GetForCurrentThread() => this;

    private sealed class Temporizador : IDispatcherTimer
    {
        private readonly Bucle _bucle;
        private Timer? _timer;

        public Temporizador(Bucle bucle) => _bucle = bucle;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => _bucle.Encolar(() =>
            {
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}

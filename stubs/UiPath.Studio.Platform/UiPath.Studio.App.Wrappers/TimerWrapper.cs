// Stand-in for the platform's timer wrapper (UiPath.Studio.App.Wrappers), over System.Timers.Timer.
using UiPath.Studio.Contracts.Wrappers;
using ITimer = UiPath.Studio.Contracts.Wrappers.ITimer;
using Timer = System.Timers.Timer;

namespace UiPath.Studio.App.Wrappers;

public sealed class TimerWrapper : ITimer
{
    private readonly Timer _timer = new() { AutoReset = true };

    public TimerWrapper() => _timer.Elapsed += (s, e) => Tick?.Invoke(this, new TimerEventArgs());

    public TimeSpan Interval
    {
        get => TimeSpan.FromMilliseconds(_timer.Interval);
        set => _timer.Interval = value.TotalMilliseconds;
    }

    public event EventHandler<TimerEventArgs> Tick;

    public void Start() => _timer.Start();

    public void Stop() => _timer.Stop();

    public void Dispose() => _timer.Dispose();
}

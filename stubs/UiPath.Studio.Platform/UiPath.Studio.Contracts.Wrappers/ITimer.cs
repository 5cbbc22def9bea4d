// Stand-in for the platform's wrapper contracts (UiPath.Studio.Contracts.Wrappers).
namespace UiPath.Studio.Contracts.Wrappers;

public interface ITimer : IDisposable
{
    TimeSpan Interval { get; set; }
    event EventHandler<TimerEventArgs> Tick;
    void Start();
    void Stop();
}

public sealed class TimerEventArgs : EventArgs
{
}

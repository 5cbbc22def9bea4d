// Stand-in for the platform's helpers (UiPath.Studio.App.Dispose).
namespace UiPath.Studio.App.Dispose;

/// <summary>Runs an action once, when disposed.</summary>
public sealed class DisposableAction(Action action) : IDisposable
{
    private Action _action = action;

    public void Dispose() => Interlocked.Exchange(ref _action, null)?.Invoke();
}

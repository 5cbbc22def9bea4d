using UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Shared.Utilities;

/// <summary>No UI thread exists here: work runs on the caller's thread.</summary>
public sealed class DispatcherProxyFactory : IDispatcherProxyFactory
{
    public IDispatcherProxy Create() => new InlineDispatcherProxy();

    private sealed class InlineDispatcherProxy : IDispatcherProxy
    {
        public void Invoke(Action action) => action();

        public void Cleanup()
        {
        }
    }
}

namespace UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;

public interface IDispatcherProxyFactory
{
    IDispatcherProxy Create();
}

/// <summary>Runs work where designer metadata may be registered.</summary>
public interface IDispatcherProxy
{
    void Invoke(Action action);

    void Cleanup();
}

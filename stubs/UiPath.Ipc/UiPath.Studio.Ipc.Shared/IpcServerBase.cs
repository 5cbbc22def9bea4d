// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared): the server side of a service.
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.Ipc.Shared;

/// <summary>Serves the one <typeparamref name="TService"/> object to every client that connects; each client gets its <typeparamref name="TCallback"/> through the handshake message.</summary>
public abstract class IpcServerBase<TService, TCallback> : IIpcServer
    where TService : class
    where TCallback : class
{
    private readonly TService _service;
    private readonly ServiceHostBuilderWrapper.Factory _hostFactory;

    protected IpcServerBase(TService service, ServiceHostBuilderWrapper.Factory hostFactory)
    {
        _service = service;
        _hostFactory = hostFactory;
    }

    public Task RunServer(string endpointName) => _hostFactory().RunAsync(endpointName, _service, typeof(TService));
}

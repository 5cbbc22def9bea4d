// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared).
namespace UiPath.Studio.Ipc.Shared;

public interface IIpcServer
{
    /// <summary>Serves the service on the named pipe <paramref name="endpointName"/> until the process ends.</summary>
    Task RunServer(string endpointName);
}

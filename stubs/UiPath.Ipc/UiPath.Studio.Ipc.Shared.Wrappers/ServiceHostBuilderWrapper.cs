// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared.Wrappers): the named-pipe listener of a service.
using System.IO.Pipes;
using UiPath.Ipc;

namespace UiPath.Studio.Ipc.Shared.Wrappers;

public sealed class ServiceHostBuilderWrapper
{
    public delegate ServiceHostBuilderWrapper Factory();

    /// <summary>
    /// Accepts clients on the pipe <paramref name="endpoint"/>, each on its own connection, and answers their
    /// calls with the methods of <paramref name="contract"/> on the one <paramref name="service"/> object.
    /// </summary>
    public async Task RunAsync(string endpoint, object service, Type contract, CancellationToken ct = default)
    {
        var dispatcher = IpcConnection.Dispatcher(service, contract);
        while (!ct.IsCancellationRequested)
        {
            var pipe = new NamedPipeServerStream(endpoint, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            try
            {
                await pipe.WaitForConnectionAsync(ct);
            }
            catch (OperationCanceledException)
            {
                await pipe.DisposeAsync();
                break;
            }
            var connection = new IpcConnection(pipe, dispatcher);
            _ = connection.Completion.ContinueWith(_ => connection.Dispose());
        }
    }
}

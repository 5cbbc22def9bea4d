// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared): the client side, which starts a service and connects to it.
using System.Diagnostics;
using System.IO.Abstractions;
using System.IO.Pipes;
using UiPath.Ipc;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Ipc.Shared;

public sealed class IpcFactoryBaseServices
{
    public IpcFactoryBaseServices(IFileSystem fileSystem, IProcessService processService)
    {
        FileSystem = fileSystem;
        ProcessService = processService;
    }

    public IFileSystem FileSystem { get; }
    public IProcessService ProcessService { get; }
}

public abstract class IpcFactoryBase<TService, TCallback> : IDisposable
    where TService : class
    where TCallback : class
{
    private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(60);
    private readonly string _friendlyName;
    private readonly TCallback _callback;
    private readonly IProcessObserver _processObserver;
    private readonly IpcFactoryBaseServices _services;
    private IProcess _process;
    private IpcConnection _connection;
    private bool _ownsServerInstance;

    protected IpcFactoryBase(string friendlyName, TCallback callback, IProcessObserver processObserver, IpcFactoryBaseServices services)
    {
        _friendlyName = friendlyName;
        _callback = callback;
        _processObserver = processObserver;
        _services = services;
    }

    /// <summary>The service executable's file name.</summary>
    protected abstract string AppName { get; }

    /// <summary>The command line that makes the service serve <paramref name="endpoint"/>.</summary>
    protected abstract string FormatArguments(string endpoint);

    /// <summary>The id of the service process this factory started.</summary>
    public int? ProcessId => _process?.Id;

    /// <summary>
    /// Starts <paramref name="exeLocation"/> (an executable, or a .dll run with dotnet; none to join a running
    /// service) on <paramref name="endpoint"/>, connects, and makes the handshake: with this process's id when
    /// the factory owns the service, which then ends with this process.
    /// </summary>
    public async Task<TService> CreateProxy(string endpoint, string exeLocation, bool ownsServerInstance)
    {
        _ownsServerInstance = ownsServerInstance;
        if (exeLocation != null)
            _process = StartServer(exeLocation, FormatArguments(endpoint));

        var pipe = new NamedPipeClientStream(".", endpoint, PipeDirection.InOut, PipeOptions.Asynchronous);
        var deadline = DateTime.UtcNow + ConnectTimeout;
        while (!pipe.IsConnected)
        {
            if (_process?.HasExited == true)
                throw new InvalidOperationException($"{AppName} ended before it served '{endpoint}'.");
            try
            {
                await pipe.ConnectAsync(500);
            }
            catch (TimeoutException) when (DateTime.UtcNow < deadline)
            {
            }
        }

        _connection = new IpcConnection(pipe, IpcConnection.Dispatcher(_callback, typeof(TCallback)));
        var proxy = _connection.CreateProxy<TService>();
        if (proxy is IIpcHandshake handshake)
        {
            var args = new HandshakeArgs { ParentProcessId = ownsServerInstance ? Environment.ProcessId : null, ClientFriendlyName = _friendlyName };
            await handshake.Handshake(new Message<HandshakeArgs>(args));
            await handshake.OnConnectionEstablished();
        }
        return proxy;
    }

    /// <summary>Closes the connection, and ends the service when this factory started and owns it.</summary>
    public void ShutDownProxy()
    {
        _connection?.Dispose();
        _connection = null;
        if (_ownsServerInstance && _process is { HasExited: false })
            _process.Kill();
    }

    public void Dispose()
    {
        ShutDownProxy();
        _process?.Dispose();
        _process = null;
    }

    private IProcess StartServer(string exeLocation, string arguments)
    {
        var portable = exeLocation.EndsWith(".dll", StringComparison.OrdinalIgnoreCase);
        var startInfo = new ProcessStartInfo(portable ? "dotnet" : exeLocation, portable ? $"\"{exeLocation}\" {arguments}" : arguments)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
        };
        var process = _services.ProcessService.Start(startInfo);
        process.Exited += (s, e) => _processObserver?.HandleProcessTerminated();
        return process;
    }
}

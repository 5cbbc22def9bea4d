/*
 * Creates an IPC proxy to the compiler host, forwards services repair requests to it, and passes
 * progress strings from the host on to the caller's callback. ConnectToServer runs first, and only
 * once. It sets up the factory and the server proxy that StartServicesRepair and Close use.
 * StartServicesRepair stores the callback that ReportProgress invokes. Host process termination is
 * raised as the OnProcessTerminated event.
 */
using System.Diagnostics;
using UiPath.Studio.AssemblyCompiler.Host.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Models;
using UiPath.Studio.AssemblyCompilerHost.Services;
using UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Shared.Models.JobArgs;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.AssemblyCompilerHost.Shared.Services;

public sealed class AssemblyCompilerHostServerAdapter : IAssemblyCompilerHostAdapter, IDisposable
{
    private readonly AssemblyCompilerHostIpcFactory.Factory _proxyFactory;
    private IAssemblyCompilerHostIpcFactory _factory;
    private IAssemblyCompilerHostIpcService _server;
    private Action<AssemblyCompilerHostProgress> _onProgressChanged;
    private readonly TaskCompletionSource<bool> _initTask = new();

    public AssemblyCompilerHostServerAdapter(AssemblyCompilerHostIpcFactory.Factory proxyFactory)
    {
        _proxyFactory = proxyFactory;
    }

    public event EventHandler OnProcessTerminated;

    internal string Endpoint { get; private set; }

    public async Task<int> ConnectToServer(
        string endPoint,
        string friendlyName,
        string exeLocation,
        bool ownsServerInstance = true)
    {
        // A second connect attempt throws, because the factory field is already set.
        if (_factory is not null)
        {
            throw new InvalidOperationException("Adapter already initialized");
        }
        // The adapter itself is passed twice, since it implements both the process observer and
        // the IPC callback interfaces.
        _factory = _proxyFactory(friendlyName, this, this);
        _server = await _factory.CreateProxy(endPoint, exeLocation, ownsServerInstance);
        _initTask.SetResult(true);
        // The process id is checked after the proxy exists. If there is no id, the call throws
        // instead of returning.
        if (!_factory.ProcessId.HasValue)
        {
            throw new InvalidOperationException("Failed to initialize the process");
        }

        return _factory.ProcessId!.Value;
    }

    public async Task<IEnumerable<string>> StartServicesRepair(
        AssemblyCompilerHostServerInitArgs initArgs, IAssemblyCompilerHostServiceCallArgs callArgs)
    {
        // The callback is replaced on each call, so ReportProgress always targets the callback of
        // the latest repair request.
        _onProgressChanged = callArgs.OnProgressChanged;
        return await _server.StartServicesRepair(initArgs, callArgs.CancellationToken);
    }

    public async void HandleProcessTerminated()
    {
        try
        {
            // Exceptions thrown by event subscribers are traced, not rethrown.
            OnProcessTerminated?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
    }

    public async Task Close()
    {
        _factory.ShutDownProxy();
    }
    
    public Task<bool> ReportProgress(string progress)
    {
        // The host's progress string becomes AssembliesProviderName, and true is returned right
        // away.
        _onProgressChanged(new AssemblyCompilerHostProgress { AssembliesProviderName = progress });
        return Task.FromResult(true);
    }
    
    #region IDisposable

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposing releases the factory only if one was created.
            _factory?.Dispose();
        }
    }

    #endregion
}

/*
 * Declares a disposable factory that creates IPC proxies to the compiler host, exposes a nullable
 * process id, and shuts proxies down.
 */
using UiPath.Studio.AssemblyCompilerHost.Interfaces;

namespace UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;

public interface IAssemblyCompilerHostIpcFactory : IDisposable
{
    int? ProcessId { get; }

    Task<IAssemblyCompilerHostIpcService> CreateProxy(string endpoint, string exeLocation, bool ownsServerInstance);

    void ShutDownProxy();
}

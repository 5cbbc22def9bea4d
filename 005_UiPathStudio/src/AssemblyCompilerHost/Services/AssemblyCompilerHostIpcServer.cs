/*
 * Host-side IPC server that exposes IAssemblyCompilerHostIpcService to clients through
 * IAssemblyCompilerHostIpcCallback. All of its behaviour is inherited from IpcServerBase.
 */
using UiPath.Studio.AssemblyCompiler.Host.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Interfaces;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.AssemblyCompilerHost.Services;

public sealed class AssemblyCompilerHostIpcServer : IpcServerBase<IAssemblyCompilerHostIpcService, IAssemblyCompilerHostIpcCallback>
{
    public AssemblyCompilerHostIpcServer(
        IAssemblyCompilerHostIpcService serverService,
        ServiceHostBuilderWrapper.Factory hostFactory)
        : base(serverService, hostFactory)
    {
    }
}

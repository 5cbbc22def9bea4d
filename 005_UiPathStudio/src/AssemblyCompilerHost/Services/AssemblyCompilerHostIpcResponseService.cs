/*
 * Host-side sink that passes progress strings from the repair back to the connected client through
 * its IPC callback. AssemblyCompilerHostIpcService creates it during the handshake.
 */
using UiPath.Studio.AssemblyCompiler.Host.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;

namespace UiPath.Studio.AssemblyCompilerHost.Services;

public sealed class AssemblyCompilerHostIpcResponseService : IAssemblyCompilerHostIpcResponseService
{
    private readonly IAssemblyCompilerHostIpcCallback _callback;

    public AssemblyCompilerHostIpcResponseService(IAssemblyCompilerHostIpcCallback callback) =>
        _callback = callback;

    public Task ReportProgress(string progress) => _callback.ReportProgress(progress);
    public delegate IAssemblyCompilerHostIpcResponseService Factory(IAssemblyCompilerHostIpcCallback callback);
}

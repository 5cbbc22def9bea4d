/*
 * The host server's IPC contract is a handshake plus a services repair that returns a list of
 * strings.
 */
using UiPath.Studio.AssemblyCompilerHost.Shared.Models.JobArgs;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.AssemblyCompilerHost.Interfaces;

public interface IAssemblyCompilerHostIpcService : IIpcHandshake
{
    Task<IEnumerable<string>> StartServicesRepair(AssemblyCompilerHostServerInitArgs args, CancellationToken ct = default);
}

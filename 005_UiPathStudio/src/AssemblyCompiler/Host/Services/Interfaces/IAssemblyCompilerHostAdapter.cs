/*
 * Contracts for the adapter that connects to the compiler host process over IPC and starts a
 * services repair there. Progress text comes back through the callback interface.
 */
using UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Shared.Models.JobArgs;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.AssemblyCompiler.Host.Services.Interfaces;

public interface IAssemblyCompilerHostAdapter :
    IProcessObserver,
    IProcessObserverEvents,
    IAssemblyCompilerHostIpcCallback
{
    /// <summary>
    /// The result is the id of the host process.
    /// </summary>
    Task<int>
        ConnectToServer(string endPoint, string friendlyName, string exeLocation, bool ownsServerInstance = true);

    Task Close();
    Task<IEnumerable<string>> StartServicesRepair(AssemblyCompilerHostServerInitArgs initArgs, IAssemblyCompilerHostServiceCallArgs callArgs);
}

public interface IAssemblyCompilerHostIpcCallback
{
    Task<bool> ReportProgress(string progress);
}

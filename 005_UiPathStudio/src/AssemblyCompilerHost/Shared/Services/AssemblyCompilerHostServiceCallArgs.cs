/*
 * Settable implementation of the per-call options. A caller fills in the cancellation token and
 * the progress callback before calling StartServicesRepair.
 */
using UiPath.Studio.AssemblyCompilerHost.Models;
using UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;

namespace UiPath.Studio.AssemblyCompilerHost.Shared.Services;

public sealed class AssemblyCompilerHostServiceCallArgs : IAssemblyCompilerHostServiceCallArgs
{
    public CancellationToken CancellationToken { get; set; }
    public Action<AssemblyCompilerHostProgress> OnProgressChanged { get; set; }
}

/*
 * Per-call options for a services repair: a cancellation token and a callback that receives
 * progress.
 */
using UiPath.Studio.AssemblyCompilerHost.Models;

namespace UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;

public interface IAssemblyCompilerHostServiceCallArgs
{
    public CancellationToken CancellationToken { get; }
    Action<AssemblyCompilerHostProgress> OnProgressChanged { get; }
}

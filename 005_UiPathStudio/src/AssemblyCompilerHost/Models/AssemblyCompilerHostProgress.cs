/*
 * Progress payload that carries the assemblies provider name reported by the host.
 */
namespace UiPath.Studio.AssemblyCompilerHost.Models;

public sealed class AssemblyCompilerHostProgress
{
    public string AssembliesProviderName { get; set; }
}

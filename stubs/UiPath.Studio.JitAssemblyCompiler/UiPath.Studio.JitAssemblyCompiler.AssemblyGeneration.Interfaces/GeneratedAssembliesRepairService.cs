// Stand-in for the generated-assemblies engine (UiPath.Studio.JitAssemblyCompiler): the repair of a project's generated assemblies.
using System.IO.Abstractions;
using UiPath.Project;

namespace UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;

public class GeneratedAssembliesRepairService : IGeneratedAssembliesRepairService
{
    protected readonly IFileSystem _fileSystem;
    private readonly IAssemblyProviderCollection _assemblyProviderCollection;

    public GeneratedAssembliesRepairService(IFileSystem fileSystem, IAssemblyProviderCollection assemblyProviderCollection)
    {
        _fileSystem = fileSystem;
        _assemblyProviderCollection = assemblyProviderCollection;
    }

    /// <summary>Has every provider build its assemblies anew, reporting each provider's name first; returns the paths built.</summary>
    public virtual async Task<IEnumerable<string>> RepairAllAssemblies(IWorkflowProject project, IProgress<string> progress, CancellationToken ct = default)
    {
        var generated = new List<string>();
        foreach (var provider in _assemblyProviderCollection)
        {
            ct.ThrowIfCancellationRequested();
            progress?.Report(provider.Name);
            generated.AddRange(await provider.GenerateAssemblies(project, ct));
        }
        return generated;
    }
}

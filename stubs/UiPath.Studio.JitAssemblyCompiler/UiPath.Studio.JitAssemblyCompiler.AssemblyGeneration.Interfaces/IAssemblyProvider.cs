// Stand-in for the generated-assemblies engine (UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces).
using UiPath.Project;

namespace UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;

/// <summary>Builds one kind of assembly that a project's files generate.</summary>
public interface IAssemblyProvider
{
    string Name { get; }

    /// <summary>Builds the provider's assemblies of <paramref name="project"/> anew and returns their paths.</summary>
    Task<IEnumerable<string>> GenerateAssemblies(IWorkflowProject project, CancellationToken ct);
}

public interface IAssemblyProviderCollection : IEnumerable<IAssemblyProvider>
{
}

public interface IGeneratedAssembliesRepairService
{
    Task<IEnumerable<string>> RepairAllAssemblies(IWorkflowProject project, IProgress<string> progress, CancellationToken ct = default);
}

// Stand-in for the generated-assemblies engine (UiPath.Studio.Workflow.Shared.GeneratedAssemblies).
using System.Collections;
using UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;

namespace UiPath.Studio.Workflow.Shared.GeneratedAssemblies;

/// <summary>The registered providers, in the order they were registered.</summary>
public sealed class AssemblyProviderCollection : IAssemblyProviderCollection
{
    private readonly IEnumerable<IAssemblyProvider> _providers;

    public AssemblyProviderCollection(IEnumerable<IAssemblyProvider> providers) => _providers = providers;

    public IEnumerator<IAssemblyProvider> GetEnumerator() => _providers.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

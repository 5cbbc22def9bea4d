// Stand-in for the generated-assemblies engine's registry (UiPath.Studio.JitAssemblyCompiler).
using UiPath.Studio.Contracts;
using UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;
using UiPath.Studio.JitAssemblyCompiler.CodedWorkflow;

namespace UiPath.Studio.JitAssemblyCompiler;

public static class ServiceRegistry
{
    /// <summary>The engine's shared services: the stand-in's providers need none beyond the file system.</summary>
    public static void Register(IServiceLocator serviceLocator)
    {
    }

    /// <summary>The providers whose assemblies are loaded for good (not into a collectible context).</summary>
    public static void RegisterNonCollectibleGenerators(IServiceLocator serviceLocator)
        => serviceLocator.RegisterType<IAssemblyProvider, CodedWorkflowsAssemblyProvider>(RegistrationType.Transient);
}

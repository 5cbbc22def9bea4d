// Stand-in for the generated-assemblies engine's collectible assemblies (UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Services): the host only registers it, no job calls it.
namespace UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Services;

public sealed class NoOpCollectibleAssemblyRepository : UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces.ICollectibleAssemblyRepository
{
}

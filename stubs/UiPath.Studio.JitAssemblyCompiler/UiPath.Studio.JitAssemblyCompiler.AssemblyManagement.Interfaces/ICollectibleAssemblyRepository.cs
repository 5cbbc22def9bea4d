// Stand-in for the generated-assemblies engine's collectible assemblies (UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces): the host only registers it, no job calls it.
namespace UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces;

public interface ICollectibleAssemblyRepository
{
}

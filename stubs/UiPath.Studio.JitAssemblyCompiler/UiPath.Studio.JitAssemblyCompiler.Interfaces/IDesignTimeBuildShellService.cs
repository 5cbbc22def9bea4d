// Stand-in for the generated-assemblies engine's design-time build (UiPath.Studio.JitAssemblyCompiler.Interfaces): the host only registers it, no job calls it.
namespace UiPath.Studio.JitAssemblyCompiler.Interfaces;

public interface IDesignTimeBuildShellService
{
}

// Stand-in for the generated-assemblies engine's design-time build (UiPath.Studio.JitAssemblyCompiler.Services): the host only registers it, no job calls it.
namespace UiPath.Studio.JitAssemblyCompiler.Services;

public sealed class StandaloneDesignTimeBuildShellService : UiPath.Studio.JitAssemblyCompiler.Interfaces.IDesignTimeBuildShellService
{
}

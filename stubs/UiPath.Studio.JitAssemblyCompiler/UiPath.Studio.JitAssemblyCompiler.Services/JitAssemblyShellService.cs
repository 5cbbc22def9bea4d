// Stand-in for the generated-assemblies engine's shell services (UiPath.Studio.JitAssemblyCompiler.Services): the host only registers it, no job calls it.
namespace UiPath.Studio.JitAssemblyCompiler.Services;

public sealed class JitAssemblyShellService : UiPath.Studio.JitAssemblyCompiler.Interfaces.IJitAssemblyShellService
{
}

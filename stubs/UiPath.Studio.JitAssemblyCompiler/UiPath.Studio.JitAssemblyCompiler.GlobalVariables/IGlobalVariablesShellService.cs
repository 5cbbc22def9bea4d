// Stand-in for the generated-assemblies engine's global variables (UiPath.Studio.JitAssemblyCompiler.GlobalVariables): the host only registers it, no job calls it.
namespace UiPath.Studio.JitAssemblyCompiler.GlobalVariables;

public interface IGlobalVariablesShellService
{
}

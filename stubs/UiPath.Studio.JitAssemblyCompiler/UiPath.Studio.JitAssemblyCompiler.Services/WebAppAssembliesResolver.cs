// Stand-in for the generated-assemblies engine's web-app assemblies (UiPath.Studio.JitAssemblyCompiler.Services): the host only registers it, no job calls it.
namespace UiPath.Studio.JitAssemblyCompiler.Services;

public sealed class WebAppAssembliesResolver : UiPath.Studio.JitAssemblyCompiler.Interfaces.IWebAppAssembliesResolver
{
}

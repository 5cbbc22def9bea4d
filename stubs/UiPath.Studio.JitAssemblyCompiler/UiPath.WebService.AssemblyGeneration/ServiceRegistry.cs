// Stand-in for the web-service assembly generator's registry (UiPath.WebService.AssemblyGeneration): the stand-in
// engine generates no web-service assemblies, so there is nothing to register.
using UiPath.Studio.Contracts;

namespace UiPath.WebService.AssemblyGeneration;

public static class ServiceRegistry
{
    public static void Register(IServiceLocator serviceLocator)
    {
    }
}

// Stand-in for the entities library's registry (UiPath.Studio.Entities): the stand-in engine generates no entity
// assemblies, so there is nothing to register.
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Entities;

public static class ServiceRegistry
{
    public static void Register(IServiceLocator serviceLocator)
    {
    }

    public static void RegisterProjectServices(IServiceLocator serviceLocator)
    {
    }
}

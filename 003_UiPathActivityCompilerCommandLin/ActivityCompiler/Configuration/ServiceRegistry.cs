/*
 * Registers Compiler as the ICompiler implementation, using the service locator's default
 * registration type.
 */
using UiPath.ActivityCompiler.CompilerV2;
using UiPath.ActivityCompiler.Interfaces;
using UiPath.Studio.Contracts;

namespace UiPath.ActivityCompiler.Configuration
{
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ICompiler, Compiler>();
        }
    }
}

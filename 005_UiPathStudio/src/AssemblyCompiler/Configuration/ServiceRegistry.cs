using UiPath.Studio.AssemblyCompiler.Host.Services.Interfaces;
using UiPath.Studio.AssemblyCompiler.Services;
using UiPath.Studio.AssemblyCompilerHost.Services;
using UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Shared.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;

namespace UiPath.Studio.AssemblyCompiler.Configuration
{
    /// <summary>
    /// The client side, registered after the host's registry: the generated assemblies are repaired in a host
    /// process that each repair starts.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IAssemblyCompilerHostIpcFactory, AssemblyCompilerHostIpcFactory>(RegistrationType.Transient);
            serviceLocator.RegisterType<IAssemblyCompilerHostAdapter, AssemblyCompilerHostServerAdapter>(RegistrationType.Transient);
            serviceLocator.RegisterType<IGeneratedAssembliesRepairService, GeneratedAssembliesServiceProxy>(RegistrationType.Transient);
        }
    }
}

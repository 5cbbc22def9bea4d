// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared.Configuration).
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.Ipc.Shared.Configuration;

public static class ServiceRegistry
{
    /// <summary>What a service process needs to serve: the pipe listener and the parent-process watchdog.</summary>
    public static void RegisterServerServices(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<ServiceHostBuilderWrapper>(RegistrationType.Transient);
        serviceLocator.RegisterType<IParentProcessMonitor, ParentProcessMonitor>(RegistrationType.Singleton);
    }
}

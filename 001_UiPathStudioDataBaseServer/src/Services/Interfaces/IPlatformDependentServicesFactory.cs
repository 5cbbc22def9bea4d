using UiPath.Studio.Platform.Contracts;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

/// <summary>Creates services from assemblies the process may load late, resolving them by simple name meanwhile.</summary>
public interface IPlatformDependentServicesFactory
{
    IPlatformWrapper CreatePlatformWrapper();

    T CreateService<T>(Func<T> factory);
}

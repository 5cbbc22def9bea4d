using UiPath.Studio.WebServiceRepair.Services;

namespace UiPath.Studio.AssemblyCompilerHost.Services;

/// <summary>
/// The host's web-service repair. The web-service proxies are among the generated assemblies the repair
/// service's providers rebuild, so this service has nothing of its own to do; the host registers it.
/// </summary>
public sealed class WebServiceRepairService : IWebServiceRepairService
{
}

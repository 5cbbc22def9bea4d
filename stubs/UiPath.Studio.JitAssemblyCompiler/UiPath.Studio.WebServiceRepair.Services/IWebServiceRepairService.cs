// Stand-in for the generated-assemblies engine's web-service repair (UiPath.Studio.WebServiceRepair.Services): the host only registers it, no job calls it.
namespace UiPath.Studio.WebServiceRepair.Services;

public interface IWebServiceRepairService
{
}

// Stand-in for the generated-assemblies engine's web-service files (UiPath.Studio.Contracts.ActivitiesGenerator): the host only registers it, no job calls it.
namespace UiPath.Studio.Contracts.ActivitiesGenerator;

public interface IWebServiceFileSystem
{
}

// Stand-in for the generated-assemblies engine's web-service files (UiPath.WebService.AssemblyGeneration.Web.ActivitiesGenerator): the host only registers it, no job calls it.
namespace UiPath.WebService.AssemblyGeneration.Web.ActivitiesGenerator;

public sealed class NoOpWebServiceFileSystem : UiPath.Studio.Contracts.ActivitiesGenerator.IWebServiceFileSystem
{
}

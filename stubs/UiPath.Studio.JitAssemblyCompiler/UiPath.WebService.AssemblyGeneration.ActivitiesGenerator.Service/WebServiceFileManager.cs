// Stand-in for the generated-assemblies engine's web-service files (UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service): the host only registers it, no job calls it.
namespace UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service;

public sealed class WebServiceFileManager : UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator.IWebServiceFileManager
{
}

// Stand-in for the generated-assemblies engine's web-service files (UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator): the host only registers it, no job calls it.
namespace UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator;

public interface IWebServiceFileManager
{
}

// Stand-in for the designer's project services (UiPath.Studio.Plugin.Workflow.Project.Services): the activity
// metadata the designer already holds, for a database engine hosted inside it. Nothing provides it here.
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Project.Services;

public interface IActivitiesMetadataService
{
    IEnumerable<ActivitiesAssemblyInformation> GetActivitiesMetadata();
}

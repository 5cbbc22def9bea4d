using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

/// <summary>The activity metadata read from the activity assemblies at Init, by activity type name.</summary>
public interface IActivityMetadataRepository
{
    void Add(ActivitiesAssemblyInformation activityInformation);

    bool TryGet(string typeFullName, out ActivityInformation? activityInformation);
}

// Stand-in for the designer's activity metadata (UiPath.Studio.Workflow.Shared.ActivitiesMetadata).
namespace UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

/// <summary>The activities an assembly declares metadata for.</summary>
public sealed class ActivitiesAssemblyInformation
{
    public List<ActivityInformation> Activities { get; set; } = new();
}

public sealed class ActivityInformation
{
    public string FullName { get; set; }

    public List<string> Tags { get; set; } = new();
}

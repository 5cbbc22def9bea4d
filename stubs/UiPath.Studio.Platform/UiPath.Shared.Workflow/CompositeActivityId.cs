// Stand-in for the platform's shared workflow helpers (UiPath.Shared.Workflow).
namespace UiPath.Shared.Workflow;

/// <summary>Identifies an activity of a workflow by its id reference, with its display name for messages.</summary>
public sealed class CompositeActivityId
{
    public CompositeActivityId()
    {
    }

    public CompositeActivityId(string platformId, string displayName)
    {
        PlatformId = platformId;
        DisplayName = displayName;
    }

    public string PlatformId { get; set; }

    public string DisplayName { get; set; }

    public override string ToString() => PlatformId;
}

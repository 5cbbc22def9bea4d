using UiPath.Shared.Workflow;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>An activity of a workflow as the walker found it.</summary>
public sealed class ActivityReference
{
    public CompositeActivityId Id { get; set; }

    /// <summary>The id of the activity or of its nearest ancestor that has one.</summary>
    public CompositeActivityId NearestId { get; set; }

    public string PositionalId { get; set; }

    public string DisplayName { get; set; }

    public string Type { get; set; }

    public string ClassName { get; set; }

    public string ActivityTypeId { get; set; }

    public string ToolboxName { get; set; }

    public List<string> ParentNames { get; set; } = new();

    public bool SupportsSyncObjects { get; set; }
}

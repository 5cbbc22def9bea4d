/*
 * Locates a declaration at an activity by its composite id, display name, parent names, and
 * whether it is an argument, variable or property.
 */
using UiPath.Shared.Workflow;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class ActivityLocationReference : LocationReference
{
    public CompositeActivityId ActivityId { get; set; }

    public string DisplayName { get; set; }

    public List<string> ParentNames { get; set; } = new();

    public ActivityLocationType LocationType { get; set; }
}

using UiPath.Shared.Workflow;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared;

public static class WorkflowElementExtensions
{
    /// <summary>The element's id in its workflow; null when it has none.</summary>
    public static string GetId(this IWorkflowElement element) => element?.Id;

    /// <summary>The id part of a composite id; null for no id.</summary>
    public static string GetPlatformId(this CompositeActivityId id) => id?.PlatformId;
}

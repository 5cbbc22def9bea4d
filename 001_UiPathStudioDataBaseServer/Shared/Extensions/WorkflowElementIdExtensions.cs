using UiPath.Shared.Workflow;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Extensions;

public static class WorkflowElementIdExtensions
{
    /// <summary>The element's id with its display name; null when the element has no id.</summary>
    public static CompositeActivityId GetCompositeId(this IWorkflowElement element)
        => string.IsNullOrEmpty(element?.Id) ? null : new CompositeActivityId(element.Id, element.DisplayName);
}

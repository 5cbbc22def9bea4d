using System.Activities.Presentation;

namespace UiPath.Studio.DataBaseServer.Shared.Parser;

/// <summary>An element's id is the id reference the workflow file gives it (WorkflowViewState.IdRef).</summary>
public sealed class ParserResolveElementIdBehavior : IWorkflowParserIdBehavior
{
    public string GetElementId(object element) => element == null ? null : WorkflowViewState.GetIdRef(element);
}

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;

/// <summary>The state of one file's parse: its token, and the model built for each flow node and state already reached.</summary>
public sealed class WorkflowParseContext
{
    public CancellationToken CancellationToken { get; set; }

    public Dictionary<object, object> Visited { get; } = new();
}

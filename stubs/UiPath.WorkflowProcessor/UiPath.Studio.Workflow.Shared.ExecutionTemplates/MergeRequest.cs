// Stand-in for the designer's execution-template contracts (UiPath.Studio.Workflow.Shared.ExecutionTemplates).
namespace UiPath.Studio.Workflow.Shared.ExecutionTemplates;

/// <summary>Asks for a workflow to be merged into an execution template; paths are relative to the project folder.</summary>
public class MergeRequest
{
    public string WorkflowFilePath { get; set; }

    /// <summary>The execution template; none means the workflow has no template to run in.</summary>
    public string TemplateFilePath { get; set; }
}

using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.ActivityPreprocessor.Utils;

/// <summary>A loaded workflow and the loaded execution template it is to be merged into, if it has one.</summary>
public class DocumentTemplateMergeRequest
{
    public DocumentTemplateMergeRequest(IWorkflowDocument workflow, IWorkflowDocument template)
    {
        Workflow = workflow;
        Template = template;
    }

    public IWorkflowDocument Workflow { get; }

    public IWorkflowDocument Template { get; }
}

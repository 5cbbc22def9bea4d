// Stand-in for the workflow-processor document loader (UiPath.WorkflowProcessor.Common.Preprocessing).
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.WorkflowProcessor.Common.Preprocessing;

/// <summary>Loads the workflow files of one project, by paths relative to its folder.</summary>
public class WorkflowDocumentPreprocessor
{
    public WorkflowDocumentPreprocessor(string projectDirectory, string projectName)
    {
        ProjectDirectory = projectDirectory;
        ProjectName = projectName;
    }

    public string ProjectDirectory { get; }

    public string ProjectName { get; }

    public IWorkflowDocument Load(string documentPath) => new WorkflowDocument(ProjectDirectory, documentPath);
}

using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.Execution;

/// <summary>
/// The workflows of a project as the file jobs left them, handed on to the project job.
/// </summary>
internal sealed class ProjectWorkflowsModel
{
    public IReadOnlyCollection<IWorkflowModel> Workflows { get; set; } = new List<IWorkflowModel>();

    public IReadOnlyCollection<ICodeSourceFileModel> CodeSourceFiles { get; set; } = new List<ICodeSourceFileModel>();

    public IReadOnlyCollection<IWorkflowModel> SkippedWorkflows { get; set; } = new List<IWorkflowModel>();

    public IReadOnlyCollection<string> WorkflowsWithErrors { get; set; } = new List<string>();
}

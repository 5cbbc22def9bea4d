/*
 * Project model that adds to ProjectSummary an entry point, an exception handler workflow, and the
 * project's workflows, code source files and skipped workflows, with each collection starting as
 * an empty list.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl;

internal sealed class ProjectModel : ProjectSummary, IProjectModel
{
    /// <summary>
    /// Explicit implementation that routes IInspectionObject.DisplayName to the DisplayName this
    /// class inherits, since it declares none of its own.
    /// </summary>
    string IInspectionObject.DisplayName => DisplayName;

    public IWorkflowModel EntryPoint { get; set; }

    public IWorkflowModel ExceptionHandlerWorkflow { get; set; }

    public IReadOnlyCollection<IWorkflowModel> Workflows { get; set; } = new List<IWorkflowModel>();

    public IReadOnlyCollection<ICodeSourceFileModel> CodeSourceFiles { get; set; } = new List<ICodeSourceFileModel>();

    public IReadOnlyCollection<IWorkflowModel> SkippedWorkflows { get; set; } = new List<IWorkflowModel>();
}

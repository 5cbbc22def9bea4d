/*
 * Declares two mappings: a ProjectWorkItem to a ProjectSummary, and an IProjectSummary plus a
 * workflows model to a ProjectModel.
 */
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Analyzer.Execution;
using UiPath.Studio.Analyzer.ModelImpl;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Workflow.Analyzer.ModelImpl
{
    internal interface IProjectModelMapper
    {
        ProjectModel Map(IProjectSummary projectSummary, ProjectWorkflowsModel projectWorkflows);

        ProjectSummary Map(ProjectWorkItem projectWorkItem);
    }
}

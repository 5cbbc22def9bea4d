using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;

/// <summary>Collects what a workflow model references: files, objects, activities, variables, storage and package bindings.</summary>
public interface IWorkflowModelWalker
{
    WorkflowModelWalkerResult Walk(IWorkflowModel workflowModel);
}

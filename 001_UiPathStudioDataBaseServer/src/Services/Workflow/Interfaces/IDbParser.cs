using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;

/// <summary>Parses a workflow file of a project into its model.</summary>
public interface IDbParser
{
    WorkflowModel Parse(string fileName, string projectDirectory, CancellationToken cancellationToken);
}

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>The triggers a workflow starts with: a local trigger, a start-triggers activity, an integration trigger.</summary>
public class WorkflowTriggerModel
{
    public LocalTriggerModel Local { get; set; }

    public StartTriggersModel Start { get; set; }

    public IntegrationTriggerModel Integration { get; set; }
}

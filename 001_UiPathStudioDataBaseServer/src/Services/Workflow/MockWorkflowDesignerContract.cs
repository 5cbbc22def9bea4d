/*
 * Implements the designer contract with fixed answers: no telemetry proxy, no features enabled,
 * and a new info object on each read.
 */
using UiPath.Activities.Contracts;


namespace UiPath.Studio.DataBaseServer.Services.Workflow;

public sealed class MockWorkflowDesignerContract : IWorkflowDesignerContract
{
    public IWorkflowDesignerInfo Info => new MockWorkflowDesignerInfo();
    public UiPath.Activities.Contracts.Telemetry.ITelemetryProxy TelemetryProxy { get; } = null;

    public bool HasFeature(string featureName) => false;
}

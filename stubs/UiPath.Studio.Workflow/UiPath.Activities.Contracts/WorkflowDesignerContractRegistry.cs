// Stand-in for the activities' designer contracts (UiPath.Activities.Contracts): what activity packages may ask
// of the designer hosting them while they register their designer metadata.
using UiPath.Activities.Contracts.Telemetry;

namespace UiPath.Activities.Contracts;

public interface IWorkflowDesignerContract
{
    IWorkflowDesignerInfo Info { get; }

    ITelemetryProxy TelemetryProxy { get; }

    bool HasFeature(string featureName);
}

public interface IWorkflowDesignerInfo
{
    string CurrentTheme { get; }

    Version Version { get; }
}

public static class WorkflowDesignerContractRegistry
{
    public static IWorkflowDesignerContract Current { get; private set; }

    public static void Register(IWorkflowDesignerContract contract) => Current = contract;
}

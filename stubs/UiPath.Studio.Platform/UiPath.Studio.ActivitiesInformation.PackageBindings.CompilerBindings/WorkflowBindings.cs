// Stand-in for the designer's activities-information library (UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings).
namespace UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings;

/// <summary>The bindings of one workflow, by its path relative to the project.</summary>
public class WorkflowBindings
{
    public WorkflowBindings(string workflowPath, List<Binding> bindings)
    {
        WorkflowPath = workflowPath;
        Bindings = bindings;
    }

    public string WorkflowPath { get; }

    public List<Binding> Bindings { get; }
}

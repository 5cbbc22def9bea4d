using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>What is in scope at an activity: the workflow's arguments and the variables and delegate arguments declared above it.</summary>
public class ActivityContext : IActivityContext
{
    public IReadOnlyCollection<IArgumentModel> WorkflowArguments { get; set; } = [];

    public IReadOnlyCollection<IVariableModel> Variables { get; set; } = [];

    public IReadOnlyCollection<IArgumentModel> DelegateArguments { get; set; } = [];

    public IProjectSummary Project { get; set; }
}

/*
 * Adds an initial state and a state list to the activity model; walkers reach the states through
 * GetChildren, which reads a null list as empty.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A state machine: its children are its states.</summary>
public class StateMachineModel : ActivityModel, IStateMachineModel
{
    public IStateModel InitialState { get; set; }

    public IReadOnlyCollection<IStateModel> States { get; set; } = [];

    public override IEnumerable<IWorkflowElement> GetChildren() => (States ?? []).OfType<IWorkflowElement>();
}

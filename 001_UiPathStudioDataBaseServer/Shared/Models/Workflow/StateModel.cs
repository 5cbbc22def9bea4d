/*
 * One state of a state machine. It is not an activity model: it points up to its machine through
 * Owner, which is also its ImmediateParent, and carries its own id, context, variables and final
 * flag.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A state: its children are its entry and exit activities and its transitions.</summary>
public class StateModel : IStateModel
{
    public string Id { get; set; }

    public string Type { get; set; }

    public string DisplayName { get; set; }

    public IReadOnlyCollection<IVariableModel> Variables { get; set; } = [];

    public IActivityContext Context { get; set; }

    public IActivityModel Entry { get; set; }

    public IActivityModel Exit { get; set; }

    public IReadOnlyCollection<ITransition> Transitions { get; set; } = [];

    public IStateMachineModel Owner { get; set; }

    public bool IsFinal { get; set; }

    public IWorkflowElement ImmediateParent => Owner;

    /// <summary>
    /// Order is Entry, Exit, then each transition, with nulls dropped; a state with only an exit
    /// and two transitions yields the exit followed by both transitions.
    /// </summary>
    public IEnumerable<IWorkflowElement> GetChildren()
        => new IWorkflowElement[] { Entry, Exit }.Concat((Transitions ?? []).OfType<IWorkflowElement>()).Where(e => e != null);
}

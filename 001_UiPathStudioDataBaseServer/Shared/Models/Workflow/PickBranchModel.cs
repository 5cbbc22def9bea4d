/*
 * A branch of a pick in the parsed workflow model, linked up to its pick through Parent and down
 * through GetChildren, and holding the variables it declares.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A pick branch: its children are its trigger and action.</summary>
public class PickBranchModel : IPickBranchModel, IVariableContainer
{
    public string Type { get; set; }

    public string DisplayName { get; set; }

    public IReadOnlyCollection<IVariableModel> Variables { get; set; } = [];

    public IActivityModel Trigger { get; set; }

    public IActivityModel Action { get; set; }

    public IPickModel Parent { get; set; }

    public IWorkflowElement ImmediateParent => Parent;

    /// <summary>
    /// Trigger comes before Action, and nulls are dropped, so a branch with neither set yields an
    /// empty sequence.
    /// </summary>
    public IEnumerable<IWorkflowElement> GetChildren() => new IWorkflowElement[] { Trigger, Action }.Where(e => e != null);
}

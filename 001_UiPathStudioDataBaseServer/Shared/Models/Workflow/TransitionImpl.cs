/*
 * A transition between two states. Walking up from it through ImmediateParent reaches From, its
 * source state. Walking down reaches its trigger and action. Expression walkers see its condition
 * only when that member is an expression model.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A state transition: its children are its trigger and action.</summary>
public class TransitionImpl : ITransition, IExpressionContainer
{
    public string Type { get; set; }

    public string DisplayName { get; set; }

    public IStateModel From { get; set; }

    public IStateModel To { get; set; }

    public IActivityModel Action { get; set; }

    public IMemberModel Condition { get; set; }

    public IActivityModel Trigger { get; set; }

    public IWorkflowElement ImmediateParent => From;

    public IEnumerable<IWorkflowElement> GetChildren() => new IWorkflowElement[] { Trigger, Action }.Where(e => e != null);

    /// <summary>
    /// Any other kind of condition member, or none, yields no expressions.
    /// </summary>
    public IEnumerable<IExpressionModel> GetExpressions() => Condition is IExpressionModel e ? [e] : [];
}

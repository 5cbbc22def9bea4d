/*
 * A flowchart node: ImmediateParent is its owning flowchart, GetChildren yields only its child
 * activity, and GetExpressions yields its expression only when that is an IExpressionModel.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A flowchart node: a step with its activity, a decision or a switch with its expression.</summary>
public class FlowNodeModel : IFlowNodeModel, IExpressionContainer
{
    public string Id { get; set; }

    public string Type { get; set; }

    public string DisplayName { get; set; }

    /// <summary>
    /// This is a mutable List on the class, but IFlowNodeModel sees it through the explicit
    /// read-only property below.
    /// </summary>
    public List<IConnection> InConnections { get; set; } = new();

    public IReadOnlyCollection<IConnection> OutConnections { get; set; } = [];

    public IActivityModel ChildActivity { get; set; }

    public IMemberModel Expression { get; set; }

    public IFlowchartModel Owner { get; set; }

    IReadOnlyCollection<IConnection> IFlowNodeModel.InConnections => InConnections;

    public IWorkflowElement ImmediateParent => Owner;

    /// <summary>
    /// A node with no child activity yields nothing, so walks stop at it.
    /// </summary>
    public IEnumerable<IWorkflowElement> GetChildren() => ChildActivity == null ? [] : [ChildActivity];

    public IEnumerable<IExpressionModel> GetExpressions() => Expression is IExpressionModel e ? [e] : [];
}

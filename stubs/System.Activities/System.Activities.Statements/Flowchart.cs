// Stand-in for the workflow runtime's flowchart: Flowchart and its nodes (FlowStep, FlowDecision, FlowSwitch<T>).
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Activities.Statements;

[ContentProperty("Nodes")]
public sealed class Flowchart : Activity
{
    public FlowNode StartNode { get; set; }
    public Collection<FlowNode> Nodes { get; } = new();
    public Collection<Variable> Variables { get; } = new();
}

public abstract class FlowNode { }

[ContentProperty("Action")]
public sealed class FlowStep : FlowNode
{
    public Activity Action { get; set; }
    public FlowNode Next { get; set; }
}

public sealed class FlowDecision : FlowNode
{
    public string DisplayName { get; set; } = "Decision";
    public Activity<bool> Condition { get; set; }
    public FlowNode True { get; set; }
    public FlowNode False { get; set; }
}

[ContentProperty("Cases")]
public sealed class FlowSwitch<T> : FlowNode
{
    public string DisplayName { get; set; } = "Switch";
    public Activity<T> Expression { get; set; }
    public FlowNode Default { get; set; }
    /// <summary>
    /// A null case key throws in this Dictionary; the runtime's FlowSwitch&lt;T&gt; accepts one.
    /// </summary>
    public IDictionary<T, FlowNode> Cases { get; } = new Dictionary<T, FlowNode>();
}

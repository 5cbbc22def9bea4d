using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A flowchart: its children are its nodes, each leading to its activity.</summary>
public class FlowchartModel : ActivityModel, IFlowchartModel
{
    public IFlowNodeModel StartNode { get; set; }

    public IReadOnlyCollection<IFlowNodeModel> Nodes { get; set; } = [];

    public override IEnumerable<IWorkflowElement> GetChildren() => (Nodes ?? []).OfType<IWorkflowElement>();
}

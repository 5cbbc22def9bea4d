/*
 * An activity model for a flowchart: its start node and all of its nodes. The node collection
 * starts as an empty list.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class FlowchartModel : ActivityModel, IFlowchartModel
    {
        public IFlowNodeModel StartNode { get; set; }
        public IReadOnlyCollection<IFlowNodeModel> Nodes { get; set; } = new List<FlowNodeModel>();
    }
}

/*
 * One node of a flowchart model. It holds the child activity, an optional expression, the owning
 * flowchart, and its incoming and outgoing connections.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class FlowNodeModel : IFlowNodeModel
    {
        public IReadOnlyCollection<IConnection> OutConnections { get; set; } = new List<IConnection>();
        /// <summary>
        /// The list is publicly mutable so a builder can append incoming edges after construction.
        /// Through IFlowNodeModel it is exposed only as a read-only collection.
        /// </summary>
        public List<IConnection> InConnections { get; set; } = new List<IConnection>();
        public IActivityModel ChildActivity { get; set; }
        IReadOnlyCollection<IConnection> IFlowNodeModel.InConnections => InConnections;

        public IMemberModel Expression { get; set; }
        public IFlowchartModel Owner { get; set; }
        public string DisplayName { get; set; }
    }
}

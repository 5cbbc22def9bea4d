/*
 * Base data model for one activity node in a parsed workflow tree. Nodes link down through
 * Children and up through Parent, and carry their scope in Context. Every collection starts as an
 * empty list, so consumers can enumerate it without null checks unless someone assigns null.
 * Subclasses add the parts specific to each activity shape.
 */
using UiPath.Studio.Analyzer.Models;
using System.Collections.Generic;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class ActivityModel : IActivityModel
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string DisplayName { get; set; }
        public IReadOnlyCollection<IVariableModel> Variables { get; set; } = new List<VariableModel>();
        public IReadOnlyCollection<IArgumentModel> Arguments { get; set; } = new List<ArgumentModel>();
        public IReadOnlyCollection<IPropertyModel> Properties { get; set; } = new List<PropertyModel>();
        public IReadOnlyCollection<IActivityModel> Children { get; set; } = new List<ActivityModel>();
        public IActivityModel Parent { get; set; }
        public IActivityContext Context { get; set; }
    }
}

/*
 * Scope data attached to an activity: the variables visible to it, the workflow's arguments and
 * the project summary. Both collections start empty rather than null.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class ActivityContext : IActivityContext
    {
        public IReadOnlyCollection<IVariableModel> Variables { get; set; } = new List<VariableModel>();
        public IReadOnlyCollection<IArgumentModel> WorkflowArguments { get; set; } = new List<ArgumentModel>();
        public IProjectSummary Project { get; set; }
    }
}

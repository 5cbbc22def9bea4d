/*
 * Pairs a workflow path with its bindings; GenerateSources picks a workflow's bindings by this
 * path after backslashes become slashes, case-sensitively.
 */
using System.Collections.Generic;

namespace UiPath.ActivityCompiler.Bindings.Models
{
    /// <summary>The bindings of one workflow, by its path.</summary>
    public class WorkflowBindings
    {
        public WorkflowBindings(string workflowPath, List<Binding> bindings)
        {
            WorkflowPath = workflowPath;
            Bindings = bindings;
        }

        public string WorkflowPath { get; }
        public List<Binding> Bindings { get; }
    }
}

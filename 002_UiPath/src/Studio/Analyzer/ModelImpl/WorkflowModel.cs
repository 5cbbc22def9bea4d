/*
 * One parsed workflow file: its root activity, arguments, imported namespaces and owning project
 * summary. Its project-relative path is what ProjectJob compares with the entry point and
 * exception handler names.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class WorkflowModel : IWorkflowModel
    {
        public IReadOnlyCollection<IArgumentModel> Arguments { get; set; } = new List<ArgumentModel>();
        public IReadOnlyCollection<string> ImportedNamespaces { get; set; } = new List<string>();
        public IActivityModel Root { get; set; }
        public IProjectSummary Project { get; set; }
        public string RelativePath { get; set; }
        public string DisplayName { get; set; }
    }
}

using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A parsed workflow file: its arguments, imports and activity tree, with the hash of the file it came from.</summary>
public class WorkflowModel : IWorkflowModel
{
    public string DisplayName { get; set; }

    public string RelativePath { get; set; }

    public IReadOnlyCollection<IArgumentModel> Arguments { get; set; } = [];

    public IReadOnlyCollection<string> ImportedNamespaces { get; set; } = [];

    public IActivityModel Root { get; set; }

    public IProjectSummary Project { get; set; }

    public byte[] FileHash { get; set; }

    public WorkflowTriggerModel TriggerModel { get; set; } = new();
}

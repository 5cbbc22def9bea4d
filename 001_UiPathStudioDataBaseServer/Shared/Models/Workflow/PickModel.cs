/*
 * Adds branches to the activity model; GetChildren reads a null branch list as empty, so walkers
 * never get null.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A pick: its children are its branches.</summary>
public class PickModel : ActivityModel, IPickModel
{
    public IEnumerable<IPickBranchModel> PickBranches { get; set; } = [];

    public override IEnumerable<IWorkflowElement> GetChildren() => (PickBranches ?? []).OfType<IWorkflowElement>();
}

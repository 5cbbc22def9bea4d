// Stand-in for the analyzer SDK's inspection objects: any element of a workflow's tree (activity, flow node,
// state, transition, pick branch), walked in the order its GetChildren gives.
namespace UiPath.Studio.Analyzer.Models;

public interface IWorkflowElement : IInspectionObject
{
    string Id => null;
    string Type => null;
    IWorkflowElement ImmediateParent => null;
    IEnumerable<IWorkflowElement> GetChildren() => [];
}

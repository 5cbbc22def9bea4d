// Stand-in for the designer's workflow handling (UiPath.Studio.Plugin.Workflow.WorkflowHandling.Models): where
// an element sits in a walk of its workflow, as the indices of it and its ancestors ("1.0.2").
namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Models;

public sealed class ActivityPositionalId
{
    private readonly string _path;

    private ActivityPositionalId(string path) => _path = path;

    public static ActivityPositionalId RootId { get; } = new("1");

    public static ActivityPositionalId operator +(ActivityPositionalId parent, int index) => new($"{parent._path}.{index}");

    public override string ToString() => _path;
}

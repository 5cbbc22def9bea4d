// Stand-in for the designer's tree helpers (UiPath.Studio.Workflow.Shared).
namespace UiPath.Studio.Workflow.Shared;

public static class TreeHelper
{
    /// <summary>The nodes of the tree under <paramref name="root"/>, depth first, that match <paramref name="predicate"/>.</summary>
    public static IEnumerable<T> Traverse<T>(T root, Func<T, IEnumerable<T>> children, Func<T, bool> predicate)
    {
        if (root == null)
            yield break;
        var stack = new Stack<T>([root]);
        while (stack.Count > 0)
        {
            var node = stack.Pop();
            if (predicate(node))
                yield return node;
            foreach (var child in (children(node) ?? []).Reverse())
                stack.Push(child);
        }
    }
}

public static class Constants
{
    private static readonly string[] FlowchartSimpleNames = ["Flowchart"];

    public static bool IsKnownFlowchartSimpleName(string name) => FlowchartSimpleNames.Contains(name);
}

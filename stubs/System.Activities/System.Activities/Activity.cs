// Stand-in for the workflow runtime's activity base classes (System.Activities.Activity and its result-typed kin).
using System.Windows.Markup;

namespace System.Activities;

public abstract class Activity
{
    private string _displayName;

    /// <summary>The name shown for the activity; the type name (without generic arity) when none was set.</summary>
    public string DisplayName
    {
        get => _displayName ?? StripArity(GetType().Name);
        set => _displayName = value;
    }

    /// <summary>The id given by WorkflowInspectionServices.CacheMetadata ("1", "1.1", ...); null before.</summary>
    public string Id { get; internal set; }

    /// <summary>The enclosing activity, known once loaded from XAML or once metadata was cached.</summary>
    internal Activity Parent { get; set; }

    public override string ToString() => $"{Id}: {DisplayName}";

    internal static string StripArity(string name)
    {
        var tick = name.IndexOf('`');
        return tick < 0 ? name : name.Substring(0, tick);
    }
}

public abstract class ActivityWithResult : Activity
{
    public abstract Type ResultType { get; }
}

public abstract class Activity<TResult> : ActivityWithResult
{
    public override Type ResultType => typeof(TResult);
}

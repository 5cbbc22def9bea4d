// Stand-in for the workflow runtime's choice statements: Pick, PickBranch, Switch<T>.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Activities.Statements;

[ContentProperty("Branches")]
public sealed class Pick : Activity
{
    public Collection<PickBranch> Branches { get; } = new();
}

public sealed class PickBranch
{
    public string DisplayName { get; set; } = "PickBranch";
    public Collection<Variable> Variables { get; } = new();
    public Activity Trigger { get; set; }
    public Activity Action { get; set; }
}

[ContentProperty("Cases")]
public sealed class Switch<T> : Activity
{
    public InArgument<T> Expression { get; set; }
    /// <summary>
    /// A null case key throws in this Dictionary; the runtime's Switch&lt;T&gt; accepts one.
    /// </summary>
    public IDictionary<T, Activity> Cases { get; } = new Dictionary<T, Activity>();
    public Activity Default { get; set; }
}

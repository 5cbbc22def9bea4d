// Stand-in for the workflow runtime's basic statements: Sequence, Assign, WriteLine, If.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Activities.Statements;

[ContentProperty("Activities")]
public sealed class Sequence : Activity
{
    public Collection<Activity> Activities { get; } = new();
    public Collection<Variable> Variables { get; } = new();
}

public sealed class Assign : Activity
{
    public OutArgument To { get; set; }
    public InArgument Value { get; set; }
}

public sealed class Assign<T> : Activity
{
    public OutArgument<T> To { get; set; }
    public InArgument<T> Value { get; set; }
}

/// <summary>
/// Lacks the runtime WriteLine's TextWriter argument, so XAML that sets it fails.
/// </summary>
public sealed class WriteLine : Activity
{
    public InArgument<string> Text { get; set; }
}

public sealed class If : Activity
{
    public InArgument<bool> Condition { get; set; }
    public Activity Then { get; set; }
    public Activity Else { get; set; }
}

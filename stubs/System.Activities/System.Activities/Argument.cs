// Stand-in for the workflow runtime's arguments (System.Activities.Argument and the In/Out/InOut kinds).
using System.Windows.Markup;

namespace System.Activities;

[ContentProperty("Expression")]
public abstract class Argument
{
    /// <summary>The expression giving (In) or receiving (Out, InOut) the value.</summary>
    public ActivityWithResult Expression { get; set; }
}

public abstract class InArgument : Argument { }

public abstract class OutArgument : Argument { }

public abstract class InOutArgument : Argument { }

public sealed class InArgument<T> : InArgument
{
    public InArgument() { }
    public InArgument(Activity<T> expression) => Expression = expression;
}

public sealed class OutArgument<T> : OutArgument
{
    public OutArgument() { }
    public OutArgument(Activity<T> expression) => Expression = expression;
}

public sealed class InOutArgument<T> : InOutArgument
{
    public InOutArgument() { }
    public InOutArgument(Activity<T> expression) => Expression = expression;
}

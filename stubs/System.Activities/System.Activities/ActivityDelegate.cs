// Stand-in for the workflow runtime's activity delegates and delegate arguments (ActivityDelegate, ActivityAction, DelegateArgument).
using System.Windows.Markup;

namespace System.Activities;

[ContentProperty("Handler")]
public abstract class ActivityDelegate
{
    public string DisplayName { get; set; }

    /// <summary>The activity run when the delegate is invoked.</summary>
    public Activity Handler { get; set; }
}

public sealed class ActivityAction : ActivityDelegate { }

public sealed class ActivityAction<T> : ActivityDelegate
{
    public DelegateInArgument<T> Argument { get; set; }
}

public abstract class DelegateArgument
{
    public string Name { get; set; }

    /// <summary>The type of the value the argument carries.</summary>
    public abstract Type Type { get; }
}

public abstract class DelegateInArgument : DelegateArgument { }

public sealed class DelegateInArgument<T> : DelegateInArgument
{
    public DelegateInArgument() { }
    public DelegateInArgument(string name) => Name = name;
    public override Type Type => typeof(T);
}

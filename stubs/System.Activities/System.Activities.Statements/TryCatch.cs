// Stand-in for the workflow runtime's exception handling: TryCatch, Catch, Catch<TException>.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Activities.Statements;

/// <summary>
/// Defines no execution; the runtime's TryCatch runs Try, Catches and Finally.
/// </summary>
public sealed class TryCatch : Activity
{
    public Collection<Variable> Variables { get; } = new();
    public Activity Try { get; set; }
    public Collection<Catch> Catches { get; } = new();
    public Activity Finally { get; set; }
}

public abstract class Catch
{
    public abstract Type ExceptionType { get; }
}

[ContentProperty("Action")]
public sealed class Catch<TException> : Catch where TException : Exception
{
    public override Type ExceptionType => typeof(TException);
    public ActivityAction<TException> Action { get; set; }
}

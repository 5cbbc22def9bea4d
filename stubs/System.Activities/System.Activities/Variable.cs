// Stand-in for the workflow runtime's variables (System.Activities.Variable, Variable<T>).
namespace System.Activities;

public abstract class Variable
{
    public string Name { get; set; }

    /// <summary>The variable's value type.</summary>
    public abstract Type Type { get; }

    /// <summary>The expression giving the initial value, or null.</summary>
    public ActivityWithResult Default { get; set; }
}

public sealed class Variable<T> : Variable
{
    public Variable() { }
    public Variable(string name) => Name = name;

    public override Type Type => typeof(T);

    public new Activity<T> Default
    {
        get => (Activity<T>)base.Default;
        set => base.Default = value;
    }
}

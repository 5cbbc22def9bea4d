// Stand-in for the workflow runtime's state machine: StateMachine, State, Transition.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Activities.Statements;

/// <summary>
/// Only holds states and transitions; the runtime's StateMachine, unlike this, executes them.
/// </summary>
[ContentProperty("States")]
public sealed class StateMachine : Activity
{
    public State InitialState { get; set; }
    public Collection<State> States { get; } = new();
    public Collection<Variable> Variables { get; } = new();
}

public sealed class State
{
    public string DisplayName { get; set; } = "State";
    public Activity Entry { get; set; }
    public Activity Exit { get; set; }
    public Collection<Transition> Transitions { get; } = new();
    public Collection<Variable> Variables { get; } = new();
    public bool IsFinal { get; set; }
}

public sealed class Transition
{
    public string DisplayName { get; set; } = "Transition";
    public Activity Trigger { get; set; }
    public Activity<bool> Condition { get; set; }
    public Activity Action { get; set; }
    public State To { get; set; }
}

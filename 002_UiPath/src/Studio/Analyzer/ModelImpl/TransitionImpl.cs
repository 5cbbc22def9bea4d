/*
 * A transition between two states. It holds the source and target states, the trigger activity,
 * the condition as a member model, and the action that runs when the transition is taken.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class TransitionImpl : ITransition
    {
        public string DisplayName { get; set; }
        public IStateModel From { get; set; }
        public IStateModel To { get; set; }
        public IActivityModel Action { get; set; }
        public IMemberModel Condition { get; set; }
        public IActivityModel Trigger { get; set; }
    }
}

/*
 * One state of a state machine. It holds the entry and exit activities, the outgoing transitions,
 * its own variables and context, a back-link to the owning machine, and whether it is final. The
 * variable and transition collections start empty rather than null.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class StateModel : IStateModel
    {
        public string DisplayName { get; set; }
        public IReadOnlyCollection<IVariableModel> Variables { get; set; } = new List<IVariableModel>();
        public IActivityContext Context { get; set; }
        public IActivityModel Entry { get; set; }
        public IActivityModel Exit { get; set; }
        public IReadOnlyCollection<ITransition> Transitions { get; set; } = new List<ITransition>();
        public IStateMachineModel Owner { get; set; }
        public bool IsFinal { get; set; }
    }
}

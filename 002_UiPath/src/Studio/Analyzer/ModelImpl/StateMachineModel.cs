/*
 * An activity model for a state machine: its initial state and all of its states. The state
 * collection starts as an empty list.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class StateMachineModel : ActivityModel, IStateMachineModel
    {
        public IStateModel InitialState { get; set; }
        public IReadOnlyCollection<IStateModel> States { get; set; } = new List<StateModel>();
    }
}

/*
 * Holds the data for one pick branch: its display name, the trigger activity and the action
 * activity.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl.Activity
{
    internal class PickBranchModel : IPickBranchModel
    {
        public string DisplayName { get; set; }
        public IActivityModel Trigger { get; set; }
        public IActivityModel Action { get; set; }
    }
}

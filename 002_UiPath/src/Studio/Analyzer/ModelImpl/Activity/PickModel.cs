/*
 * An activity model for a pick, holding its branches. The branch collection starts as an empty
 * list, not null.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl.Activity
{
    internal class PickModel : ActivityModel, IPickModel
    {
        public IEnumerable<IPickBranchModel> PickBranches { get; set; } = new List<PickBranchModel>();
    }
}

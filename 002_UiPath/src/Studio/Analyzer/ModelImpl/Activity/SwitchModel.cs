/*
 * An activity model for a switch: its cases, which start as an empty list, and an optional default
 * activity.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl.Activity
{
    internal class SwitchModel : ActivityModel, ISwitchModel
    {
        public IEnumerable<ICaseModel> Cases { get; set; } = new List<CaseModel>();
        public IActivityModel Default { get; set; }
    }
}

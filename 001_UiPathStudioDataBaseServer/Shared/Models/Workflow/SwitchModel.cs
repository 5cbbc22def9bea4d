/*
 * Adds to the activity model a switch's cases and its default activity.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class SwitchModel : ActivityModel, ISwitchModel
{
    public IActivityModel Default { get; set; }

    public IEnumerable<ICaseModel> Cases { get; set; } = [];
}

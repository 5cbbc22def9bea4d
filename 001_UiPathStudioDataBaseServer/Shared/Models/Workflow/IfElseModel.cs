/*
 * An activity with separate then and else block activities.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class IfElseModel : ActivityModel, IIfElseModel
{
    public IActivityModel ThenBlock { get; set; }

    public IActivityModel ElseBlock { get; set; }
}

/*
 * A search match tied to an activity, plus a defined expression.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public class ActivitySearchMatch : SearchMatch
{
    public ActivityReference Activity { get; set; }

    public string DefinedExpression { get; set; }
}

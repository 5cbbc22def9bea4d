/*
 * A case whose display name is its case expression, paired with its activity.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class CaseModel : ICaseModel
{
    public string CaseExpression { get; set; }

    public string DisplayName => CaseExpression;

    public IActivityModel Activity { get; set; }
}

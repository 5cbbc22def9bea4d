/*
 * A search match with an argument direction and a defined expression.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class WorkflowArgumentMatch : SearchMatch
{
    public ArgumentDirection Direction { get; set; }

    public string DefinedExpression { get; set; }
}

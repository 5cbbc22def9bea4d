using UiPath.Shared.Workflow;
using UiPath.Studio.Contracts.Variables;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryVariableReferencesArgs : DataBaseParseArgs
{
    public string VariableName { get; set; }

    /// <summary>The activity declaring the variable; null for a workflow argument.</summary>
    public CompositeActivityId ActivityId { get; set; }

    public SearchableVariableType VariableType { get; set; }
}

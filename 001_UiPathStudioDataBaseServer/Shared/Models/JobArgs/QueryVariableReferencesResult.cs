/*
 * The variable references found in one invoking workflow file, each with its usages.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryVariableReferencesResult : IInvokerWorkflowId
{
    public string InvokerFileName { get; set; }

    public List<VariableReference> References { get; set; } = new();
}

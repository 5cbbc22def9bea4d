/*
 * The object references found in one invoking workflow file.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryObjectReferencesResult : IInvokerWorkflowId
{
    public string InvokerFileName { get; set; }

    public List<ObjectReference> References { get; set; } = new();
}

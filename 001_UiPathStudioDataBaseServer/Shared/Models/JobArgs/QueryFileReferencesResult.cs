/*
 * The file references found in one invoking workflow file.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryFileReferencesResult : IInvokerWorkflowId
{
    public string InvokerFileName { get; set; }

    public List<FileReference> References { get; set; } = new();
}

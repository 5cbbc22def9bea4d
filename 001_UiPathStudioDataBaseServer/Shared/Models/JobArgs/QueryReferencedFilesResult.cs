/*
 * The referenced-file entries found in one invoking workflow file.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryReferencedFilesResult : IInvokerWorkflowId
{
    public string InvokerFileName { get; set; }

    public List<FileReference> References { get; set; } = new();
}

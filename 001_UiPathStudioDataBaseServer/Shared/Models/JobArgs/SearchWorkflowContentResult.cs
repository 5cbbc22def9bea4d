/*
 * The search matches found in one workflow file; each entry can be any SearchMatch subtype.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class SearchWorkflowContentResult : IInvokerWorkflowId
{
    public string InvokerFileName { get; set; }

    public List<SearchMatch> References { get; set; } = new();
}

/*
 * The activity references found in one workflow, named by its InvokerFileName.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryActivityReferencesResult : IInvokerWorkflowId
{
    public string InvokerFileName { get; set; }

    public List<ActivityReference> References { get; set; } = new();
}

/*
 * The sync objects found in one workflow file, listed under References.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public class QuerySyncObjectsResult : IInvokerWorkflowId
{
    public string InvokerFileName { get; set; }

    public List<SyncObject> References { get; set; } = new();
}

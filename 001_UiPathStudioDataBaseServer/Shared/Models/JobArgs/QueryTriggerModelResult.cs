/*
 * A workflow's trigger models, stored as one LiteDB document whose id is the invoking file name.
 */
using LiteDB;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public class QueryTriggerModelResult : IInvokerWorkflowId
{
    [BsonId]
    public string InvokerFileName { get; set; }

    public List<WorkflowTriggerModel> TriggerModels { get; set; } = new();
}

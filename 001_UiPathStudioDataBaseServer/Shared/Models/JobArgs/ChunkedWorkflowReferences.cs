using LiteDB;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>One chunk of a workflow's references, stored as one database document.</summary>
public class ChunkedWorkflowReferences<T> : IInvokerWorkflowId, IHasChunkId
{
    [BsonId]
    public string ChunkId { get; set; }

    public string InvokerFileName { get; set; }

    public List<T> References { get; set; } = new();
}

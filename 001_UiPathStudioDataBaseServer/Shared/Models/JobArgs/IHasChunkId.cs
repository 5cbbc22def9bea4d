namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>A record stored in chunks, each with its own id.</summary>
public interface IHasChunkId
{
    string ChunkId { get; set; }
}

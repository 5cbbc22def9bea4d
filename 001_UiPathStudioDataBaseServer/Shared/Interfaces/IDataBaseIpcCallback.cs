using UiPath.Studio.DataBaseServer.Shared.Models.Base;

namespace UiPath.Studio.DataBaseServer.Shared.Interfaces;

/// <summary>What the server calls back on the client: job results, progress and end.</summary>
public interface IDataBaseIpcCallback
{
    Task OnJobCompleted(Guid jobId);

    Task OnJobCanceled(Guid jobId);

    Task OnJobException(Guid jobId, Exception exception);

    Task OnJobProgress(Guid jobId, JobProgress progress);

    Task<DataBaseSerializationMode> GetSerializationMode();

    Task OnPartialResultsAvailable(Guid jobId, object[] results);

    Task OnPartialResultsAvailableSerialized(Guid jobId, byte[] results);
}

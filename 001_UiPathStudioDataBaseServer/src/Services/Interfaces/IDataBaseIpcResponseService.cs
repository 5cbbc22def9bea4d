/*
 * Each per-job notification is keyed by the job's context; OnJobExpired is raised with a job id.
 */
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

/// <summary>Sends a client's job results, progress and end back through its callback.</summary>
public interface IDataBaseIpcResponseService
{
    event EventHandler<Guid> OnJobExpired;

    void NotifyException(IJobContext context, Exception exception);

    void NotifyJobCanceled(IJobContext context, bool notifyClient = true);

    /// <summary>
    /// Completion is the only asynchronous notification, so callers can await it.
    /// </summary>
    Task NotifyJobCompleted(IJobContext context);

    void NotifyJobCreated(IJobContext context);

    void SendPartialResult(IJobContext context, object result);

    void SendProgress(IJobContext context, JobProgress result);
}

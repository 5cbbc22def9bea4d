/*
 * The arguments a job's Execute gets: a cancellation token and a progress callback, plus a
 * per-result callback for typed jobs.
 */
using UiPath.Studio.DataBaseServer.Shared.Models.Base;

namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

public interface IJobExecuteArgs
{
    CancellationToken CancellationToken { get; }

    Action<JobProgress> OnProgressChanged { get; }
}

public interface IJobExecuteArgs<T> : IJobExecuteArgs
{
    Action<T> OnPartialResultAvailable { get; }
}

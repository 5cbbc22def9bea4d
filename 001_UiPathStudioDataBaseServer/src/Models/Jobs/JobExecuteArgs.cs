/*
 * Arguments handed to a job's Execute: the cancellation token, a progress callback and, in the
 * generic form, a partial-result callback. Both callbacks default to no-ops, so invoking one that
 * was never set does nothing.
 */
using System;
using System.Threading;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public class JobExecuteArgs : IJobExecuteArgs
{
    public CancellationToken CancellationToken { get; set; }
    public Action<JobProgress> OnProgressChanged { get; set; } = _ => { };
}

public sealed class JobExecuteArgs<T> : JobExecuteArgs, IJobExecuteArgs<T>
{
    public Action<T> OnPartialResultAvailable { get; set; } = _ => { };
}

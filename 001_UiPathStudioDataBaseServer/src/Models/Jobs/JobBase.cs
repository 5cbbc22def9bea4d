/*
 * Common base for jobs. It holds the job context and offers a no-op Execute for subclasses to
 * override. NotifyProgress raises OnProgressChanged and does nothing when no handler is attached.
 */
using System;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public abstract class JobBase : IJob
{
    protected JobBase(IJobContext context)
    {
        this.Context = context;
    }

    public event EventHandler<JobProgress> OnProgressChanged;

    public IJobContext Context { get; }

    public virtual void Execute(IJobExecuteArgs args)
    {
    }

    protected void NotifyProgress(JobProgress progress)
    {
        this.OnProgressChanged?.Invoke(this, progress);
    }
}

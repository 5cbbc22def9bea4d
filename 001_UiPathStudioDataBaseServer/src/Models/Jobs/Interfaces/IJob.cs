namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

public interface IJob
{
    IJobContext Context { get; }

    void Execute(IJobExecuteArgs args);
}

/// <summary>A job that hands its results on through <see cref="IJobExecuteArgs{T}.OnPartialResultAvailable"/>.</summary>
public interface IJob<T>
{
    IJobContext Context { get; }

    void Execute(IJobExecuteArgs<T> args);
}

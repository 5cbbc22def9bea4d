namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

/// <summary>The job context its owner cancels and disposes; <see cref="JobDone"/> completes on dispose.</summary>
public interface IDisposableJobContext : IJobContext, IDisposable
{
    CancellationTokenSource CancellationTokenSource { get; }

    Task JobDone { get; }
}

// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared): the watchdog that ends a service with its client.
using System.Diagnostics;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Ipc.Shared;

public interface IParentProcessMonitor
{
    /// <summary>Ends this process when the process <paramref name="parentProcessId"/> ends.</summary>
    void Attach(int parentProcessId);
}

public sealed class ParentProcessMonitor : IParentProcessMonitor
{
    private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);
    private readonly IProcessService _processService;

    public ParentProcessMonitor(IProcessService processService) => _processService = processService;

    public void Attach(int parentProcessId)
    {
        var parent = _processService.GetProcessById(parentProcessId);
        Task.Run(async () =>
        {
            while (parent is { HasExited: false })
                await Task.Delay(PollInterval);
            Trace.TraceInformation($"Parent process {parentProcessId} ended: ending this process.");
            Environment.Exit(0);
        });
    }
}

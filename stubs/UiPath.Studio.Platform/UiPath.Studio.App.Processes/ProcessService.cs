// Stand-in for the platform's process service (UiPath.Studio.App.Processes), over System.Diagnostics.Process.
using System.Diagnostics;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Processes;

public sealed class ProcessService : IProcessService
{
    public IProcess Start(ProcessStartInfo startInfo) => new ProcessWrapper(Process.Start(startInfo));

    public IProcess GetProcessById(int id)
    {
        try
        {
            return new ProcessWrapper(Process.GetProcessById(id));
        }
        catch (ArgumentException)
        {
            return null;
        }
    }
}

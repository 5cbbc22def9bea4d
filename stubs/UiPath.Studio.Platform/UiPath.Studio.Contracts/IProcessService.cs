// Stand-in for the platform's process contracts (UiPath.Studio.Contracts).
using System.Diagnostics;

namespace UiPath.Studio.Contracts;

public interface IProcessService
{
    IProcess Start(ProcessStartInfo startInfo);

    /// <summary>The running process with this id, or null when there is none.</summary>
    IProcess GetProcessById(int id);
}

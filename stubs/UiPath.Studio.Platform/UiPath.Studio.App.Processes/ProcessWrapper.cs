// Stand-in for the platform's process wrapper (UiPath.Studio.App.Processes), over System.Diagnostics.Process.
using System.Diagnostics;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Processes;

public sealed class ProcessWrapper : IProcess
{
    private readonly Process _process;

    /// <summary>Wraps <paramref name="process"/>, or this process when none is given.</summary>
    public ProcessWrapper(Process process = null)
    {
        _process = process ?? Process.GetCurrentProcess();
        _process.EnableRaisingEvents = true;
        _process.Exited += (s, e) => Exited?.Invoke(this, e);
    }

    public int Id => _process.Id;

    public bool HasExited => _process.HasExited;

    public event EventHandler Exited;

    public void Kill() => _process.Kill(entireProcessTree: true);

    public void Dispose() => _process.Dispose();
}

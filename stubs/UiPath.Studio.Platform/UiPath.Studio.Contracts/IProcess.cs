// Stand-in for the platform's process contracts (UiPath.Studio.Contracts).
namespace UiPath.Studio.Contracts;

public interface IProcess : IDisposable
{
    int Id { get; }
    bool HasExited { get; }
    event EventHandler Exited;
    void Kill();
}

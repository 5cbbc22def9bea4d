// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared): who hears that a started service ended.
namespace UiPath.Studio.Ipc.Shared;

public interface IProcessObserver
{
    void HandleProcessTerminated();
}

public interface IProcessObserverEvents
{
    event EventHandler OnProcessTerminated;
}

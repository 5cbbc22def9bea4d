// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared).
namespace UiPath.Studio.Ipc.Shared;

public interface ICoreIpcMessage<out T>
{
    T Payload { get; }
    TCallback GetCallback<TCallback>() where TCallback : class;
}

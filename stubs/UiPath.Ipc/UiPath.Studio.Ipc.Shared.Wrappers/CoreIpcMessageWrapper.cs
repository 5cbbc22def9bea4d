// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared.Wrappers).
using UiPath.Ipc;

namespace UiPath.Studio.Ipc.Shared.Wrappers;

public sealed class CoreIpcMessageWrapper<T> : ICoreIpcMessage<T>
{
    private readonly Message<T> _message;

    public CoreIpcMessageWrapper(Message<T> message) => _message = message;

    public T Payload => _message.Payload;

    public TCallback GetCallback<TCallback>() where TCallback : class => _message.Client.GetCallback<TCallback>();

    public delegate ICoreIpcMessage<T> Factory(Message<T> message);
}
